using System;
using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Outlook;

namespace OutlookHost
{
    /// <summary>
    /// Does the host's part and no more: creates the add-in with an in-memory Outlook application,
    /// starts it, selects one email per file named on the command line (subject from the file's
    /// name, body from its text, the file itself attached) and runs the UI loop until the pane's
    /// window is closed.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            var outlook = new MemoryApplication();
            new ValneTia.ThisAddIn(outlook).ThisAddIn_Startup(outlook, EventArgs.Empty);

            ((MemoryExplorer)outlook.ActiveExplorer()).Select(args.Select(file => (object)new MemoryMailItem(
                Path.GetFullPath(file), Path.GetFileNameWithoutExtension(file), File.ReadAllText(file),
                new MemoryAttachment(Path.GetFileName(file), File.ReadAllBytes(file)))));

            // The add-in made the WPF application, which now ends with the pane's window.
            System.Windows.Application.Current.ShutdownMode = System.Windows.ShutdownMode.OnLastWindowClose;
            return System.Windows.Application.Current.Run();
        }
    }
}
