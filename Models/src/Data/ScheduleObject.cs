/*
 * Holds two nullable list positions stored under the "listPosition" and "dueAtListPosition" keys.
 * Each setter raises a change notification named after its property. A null value means no
 * position has been given. Because the class derives from ReflectedModel, both values can also be
 * filled by name or by JSON key through the base indexer.
 */
using Models.Entities;
using Newtonsoft.Json;

namespace Models.Data
{
    public class ScheduleObject : ReflectedModel
    {
        private long? _listPosition;
        private long? _dueAtListPosition;

        [JsonProperty(PropertyName = "listPosition")]
        public long? ListPosition
        {
            get
            {
                return _listPosition;
            }

            set
            {
                _listPosition = value;
                OnPropertyChanged("ListPosition");
            }
        }

        [JsonProperty(PropertyName = "dueAtListPosition")]
        public long? DueAtListPosition
        {
            get
            {
                return _dueAtListPosition;
            }

            set
            {
                _dueAtListPosition = value;
                OnPropertyChanged("DueAtListPosition");
            }
        }
    }
}
