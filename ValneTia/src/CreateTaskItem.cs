/*
 * Bundles a pending task with the Outlook mail it came from, whether it was created, and the paths
 * of its saved attachment files.
 */
using System.Collections.ObjectModel;
using Microsoft.Office.Interop.Outlook;
using Models.Entities;

namespace ValneTia.GUI
{
    public class CreateTaskItem
    {
        public Task PendingTask { get; set; }
        public MailItem OriginalEmail { get; set; }
        public bool Created { get; internal set; }
        public ObservableCollection<string> AttachmentFilesPaths { get; internal set; }

    }
}
