/*
 * Holds one task's name, identifiers and attachment list for display. Only TaskName raises a
 * change notification, so later changes to the other properties are not pushed to bindings.
 */
using System.Collections.Generic;

namespace ValneTia.GUI
{
    public class TaskAttachmentsViewModel : ViewModel
    {
        private string _taskName;

        public TaskAttachmentsViewModel()
        {
            // Starts with an empty list rather than null.
            this.Attachments = new List<AttachmentViewModel>();
        }

        public string TaskName{
            get
            {
                return this._taskName;
            }
            set {
                this._taskName = value;
                this.OnPropertyChanged("TaskName");
            }
        }
        public List<AttachmentViewModel> Attachments { get; set; }
        public string TaskId { get; set; }
        public string EntryID { get; set; }
    }
}
