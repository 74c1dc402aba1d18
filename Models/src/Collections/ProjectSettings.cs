/*
 * Holds ProjectSetting items observably and can produce a copy ordered by ListPosition.
 */
using Models.Data;
using Models.TypeConverter;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Models.Collections
{
    [TypeConverter(typeof(ArrayConverter<ProjectSettings>))]
    public class ProjectSettings : ObservableCollection<ProjectSetting>
    {
        public ProjectSettings(List<ProjectSetting> list) : base(list)
        {
        }

        public ProjectSettings() : base()
        {
        }

        public ProjectSettings sortByListPosition()
        {
            // Returns a new collection and leaves this one unsorted; OrderBy keeps settings with
            // equal ListPosition in their current order.
            return new ProjectSettings(this.OrderBy(x => x.ListPosition).ToList());
        }
    }
}
