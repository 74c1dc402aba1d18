/*
 * Points to an attachment by its identifier, stored under "attachmentId" and announced with a
 * change notification when set.
 */
using Models.TypeConverter;
using Newtonsoft.Json;
using System;

namespace Models.Entities
{
    public class AttachmentReference : ReflectedModel
    {
        private string _attachmentId;

        [JsonProperty(PropertyName = "attachmentId")]
        public string AttachmentId
        {
            get
            {
                return _attachmentId;
            }

            set
            {
                _attachmentId = value;
                OnPropertyChanged("AttachmentId");
            }
        }

        public AttachmentReference(String attachmentId)
        {
            // The assignment goes through the setter, so a notification is raised, although no
            // handler can be attached yet during construction.
            AttachmentId = attachmentId;
        }
    }
}
