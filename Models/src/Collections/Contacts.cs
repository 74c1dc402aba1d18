/*
 * Holds Contact items observably; calling Where on it throws NotSupportedException instead of
 * filtering.
 */
using System;
using System.Collections.ObjectModel;

namespace Models.Collections
{
    public class Contacts : ObservableCollection<Models.Data.Contact>
    {
        public object Where(Func<Data.Contact, bool> p)
        {
            throw new NotSupportedException();
        }
    }
}
