/*
 * Holds Comment items observably and finds one by Id, returning the first match or null when none
 * matches.
 */
using Models.Entities;
using Models.TypeConverter;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Models.Collections
{
    [TypeConverter(typeof(ArrayConverter<Comments>))]
    public class Comments : ObservableCollection<Comment>
    {
        internal Comment get(string commentId)
        {
            return this.FirstOrDefault(i => i.Id == commentId);
        }
    }
}
