/*
 * Declares an observable collection of Like entities with an attached type converter.
 */
using Models.Entities;
using Models.TypeConverter;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Models.Collections
{
    /// <summary>
    /// Unlike Collection&lt;T&gt;, this does not relay each item's PropertyChanged.
    /// </summary>
    [TypeConverter(typeof(ArrayConverter<Likes>))]
    public class Likes : ObservableCollection<Like>
    {
    }
}
