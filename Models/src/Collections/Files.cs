/*
 * Holds File items observably and answers whether one with a given Id is present.
 */
using Models.Entities;
using Models.TypeConverter;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Models.Collections
{
    [TypeConverter(typeof(ArrayConverter<Files>))]
    public class Files : ObservableCollection<File>
    {
        public bool hasAttachment(string attachmentId)
        {
            // True when some File has this Id; an empty collection or no match gives false.
            return get(attachmentId) == null ? false : true;
        }

        private File get(string attachmentId)
        {
            return this.FirstOrDefault(f => f.Id == attachmentId);
        }
    }
}
