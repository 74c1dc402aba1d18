using Models.Entities;
using Models.TypeConverter;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Models.Collections
{
    /// <summary>
    /// Its element type is the collection itself, so each item is another Likes list.
    /// </summary>
    [TypeConverter(typeof(ArrayConverter<Likes>))]
    public class Likes : ObservableCollection<Likes>
    {
    }
}
