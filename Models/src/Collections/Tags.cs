/*
 * Holds tag strings observably, with ArrayConverter handling type conversion.
 */
using Models.TypeConverter;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Models.Collections
{
    [TypeConverter(typeof(ArrayConverter<Tags>))]
    public class Tags : ObservableCollection<string>
    {
    }
}
