// Stand-in for Microsoft.Office.Interop.Outlook (Outlook, the host of the add-in), which no registry
// serves: only the members the add-in calls, written from its callers. Outlook itself hands these
// in; the Memory* classes are a plain in-memory application, explorer, selection and mail so the
// add-in's code can run without Outlook.
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Outlook
{
    public interface Application
    {
        Explorer ActiveExplorer();
    }

    public delegate void ExplorerEvents_10_SelectionChangeEventHandler();

    /// <summary>
    /// The window that lists the mail; it tells when the selected items change.
    /// </summary>
    public interface Explorer
    {
        Selection Selection { get; }

        event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
    }

    /// <summary>
    /// The selected items: mail and anything else the folder holds.
    /// </summary>
    public interface Selection : IEnumerable
    {
        int Count { get; }
    }

    public interface MailItem
    {
        string Subject { get; }
        string Body { get; }
        string EntryID { get; }
        Attachments Attachments { get; }
    }

    public interface Attachments : IEnumerable
    {
        int Count { get; }
    }

    public interface Attachment
    {
        string FileName { get; }

        /// <summary>
        /// In bytes.
        /// </summary>
        int Size { get; }

        void SaveAsFile(string path);
    }

    public class MemoryApplication : Application
    {
        private readonly MemoryExplorer explorer = new MemoryExplorer();

        public Explorer ActiveExplorer()
        {
            return explorer;
        }
    }

    public class MemoryExplorer : Explorer
    {
        private MemorySelection selection = new MemorySelection(new object[0]);

        public Selection Selection { get { return selection; } }

        public event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;

        /// <summary>
        /// Selects these items instead of the current ones and tells the listeners.
        /// </summary>
        public void Select(IEnumerable<object> items)
        {
            selection = new MemorySelection(items);
            SelectionChange?.Invoke();
        }
    }

    public class MemorySelection : List<object>, Selection
    {
        public MemorySelection(IEnumerable<object> items) : base(items)
        {
        }
    }

    public class MemoryMailItem : MailItem
    {
        public MemoryMailItem(string entryId, string subject, string body, params MemoryAttachment[] attachments)
        {
            EntryID = entryId;
            Subject = subject;
            Body = body;
            Attachments = new MemoryAttachments(attachments);
        }

        public string Subject { get; private set; }
        public string Body { get; private set; }
        public string EntryID { get; private set; }
        public Attachments Attachments { get; private set; }
    }

    public class MemoryAttachments : List<Attachment>, Attachments
    {
        public MemoryAttachments(IEnumerable<Attachment> attachments) : base(attachments)
        {
        }
    }

    public class MemoryAttachment : Attachment
    {
        private readonly byte[] content;

        public MemoryAttachment(string fileName, byte[] contentIn)
        {
            FileName = fileName;
            content = contentIn;
        }

        public string FileName { get; private set; }

        public int Size { get { return content.Length; } }

        public void SaveAsFile(string path)
        {
            File.WriteAllBytes(path, content);
        }
    }
}
