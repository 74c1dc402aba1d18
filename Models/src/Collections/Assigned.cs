/*
 * Holds Assignment items in an observable collection and relies on the generic ArrayConverter for
 * type conversion.
 */
using Models.Entities;
using Models.TypeConverter;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Models.Collections
{
    [TypeConverter(typeof(ArrayConverter<Assigned>))]
    public class Assigned : ObservableCollection<Assignment>
    {
        internal Assignment get(string assigneeId)
        {
            return null;
        }
    }
}
