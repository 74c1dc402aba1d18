/*
 * Wraps one Outlook attachment for display and selection. The constructor copies the attachment's
 * name and size. The size drives a readable size label and an enabled flag checked against a
 * 20,000,000-byte limit. getTmpFilePath writes the attachment into a per-key folder under the user
 * temp directory. Each property setter raises change notifications for the values derived from it.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using System.IO;

namespace ValneTia.GUI
{
    public class AttachmentViewModel : ViewModel
    {
        /// <summary>
        /// At exactly 20,000,000 bytes Enabled is still true; SizeString shows that size as "19.1
        /// MB" because the suffixes step by 1024.
        /// </summary>
        public const int LIMIT = 20_000_000; //By Bytes;

        #region Members

        private int _size;
        private string _path;
        private string _name;
        private bool _selected = true;

        private static readonly string[] SizeSuffixes =
            { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

        #endregion

        #region Properties

        public AttachmentViewModel(Attachment attachment)
        {
            Name = attachment.FileName;
            Size = attachment.Size;
            Attachment = attachment;
            OnPropertyChanged(nameof(Enabled));
            // An attachment over the limit therefore starts unselected.
            Selected = Enabled;
        }

        public string getTmpFilePath(string attachmentsKey)
        {
            var temp = Path.GetTempPath();

            var path = Path.Combine(temp, attachmentsKey);

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // GetFileName drops any directory part of Name. A null or empty Name leaves file equal
            // to the folder itself, which then fails the prefix check below and throws.
            var file = Path.Combine(path, Path.GetFileName(Name) ?? string.Empty);

            // The trailing separator means only a path inside the folder passes the check. A name
            // such as "..", which resolves to the temp directory itself, is rejected.
            var fullBase = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                           + Path.DirectorySeparatorChar;
            if (!Path.GetFullPath(file).StartsWith(fullBase, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("Invalid attachment file name: " + Name);
            }

            Attachment.SaveAsFile(file);

            return file;
        }

        public bool Selected
        {
            get => _selected;
            set
            {
                _selected = value;
                OnPropertyChanged(nameof(Selected));
            }
        }

        public int Size
        {
            get => _size;
            set
            {
                _size = value;
                OnPropertyChanged(nameof(Size));
                OnPropertyChanged(nameof(SizeString));
                OnPropertyChanged(nameof(Enabled));
            }
        }

        public string FilePath
        {
            get => _path;
            set
            {
                _path = value;
                OnPropertyChanged(nameof(FilePath));
            }
        }

        public string SizeString => SizeSuffix(_size);

        private static string SizeSuffix(Int64 value)
        {
            if (value < 0) { return "-" + SizeSuffix(-value); }
            if (value == 0) { return "0.0 bytes"; }

            // Example: 1536 gives a logarithm of 1.06, so mag is 1 and 1536 / 1024 = 1.5, shown as
            // "1.5 KB". Zero is handled above because its logarithm is negative infinity.
            int mag = (int)Math.Log(value, 1024);
            decimal adjustedSize = (decimal)value / (1L << (mag * 10));

            return string.Format("{0:n1} {1}", adjustedSize, SizeSuffixes[mag]);
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public bool Enabled => Size <= LIMIT;

        #endregion

        public Attachment Attachment { get; set; }

        public string EntryId { get; set; }
    }
}
