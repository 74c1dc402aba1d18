using System;
using System.Linq;
using Window = System.Windows.Window;
using System.Windows.Threading;
using Microsoft.Office.Interop.Outlook;
using Service_Connectors;
using ValneTia.GUI;
using ValneTia.GUI.Status;
using ValneTia.Properties;

namespace ValneTia
{
    /// <summary>
    /// The add-in's start. Outlook, the host, creates it with its Application and calls
    /// ThisAddIn_Startup on its UI thread, as its add-in runtime does; this joins the add-in's
    /// parts, shows the task pane on the sign-in view and hands it the selected emails whenever
    /// the selection changes.
    /// </summary>
    public class ThisAddIn
    {
        private Explorer explorer;
        private ValnetiaViewModel mainVM;

        public ThisAddIn(Application applicationIn)
        {
            Application = applicationIn;
        }

        public Application Application { get; private set; }

        /// <summary>
        /// The UI thread's dispatcher, which the view models use to change what the views show.
        /// </summary>
        public Dispatcher Dispatcher { get; private set; }

        public void ThisAddIn_Startup(object sender, EventArgs e)
        {
            Globals.ThisAddIn = this;
            Dispatcher = Dispatcher.CurrentDispatcher;
            // Outlook has no WPF Application; one is made so the views' pack URIs resolve.
            if (System.Windows.Application.Current == null)
            {
                new System.Windows.Application { ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown };
            }
            Settings settings = Settings.Default;

            LoginViewModel login = null;
            var services = new HandlerService(settings.ServerAddress, () => login.ProxySettings.GetProxy());
            var links = new LinkHandler(settings.WebAddress);
            login = new LoginViewModel(services, links);
            mainVM = new ValnetiaViewModel(services)
            {
                LoginVM = login,
                CreateTaskVM = new CreateTaskViewModel(services),
                StatusVM = new TaskStatusViewModel(links),
                CurrentView = "LOGIN",
            };
            mainVM.LogoutEvent += (s, args) => services.Authentication.signOut();

            new Window { Title = "ValneTia", Width = 420, Height = 760, Content = new ValnetiaPane { DataContext = mainVM } }.Show();

            explorer = Application.ActiveExplorer();
            explorer.SelectionChange += selectionChanged;
            selectionChanged();
        }

        private void selectionChanged()
        {
            mainVM.MailItems = explorer.Selection.OfType<MailItem>().ToList();
        }
    }

    internal static class Globals
    {
        public static ThisAddIn ThisAddIn { get; set; }
    }
}
