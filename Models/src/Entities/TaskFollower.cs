/*
 * Holds the id of a user who follows a task; setting it raises a change notice, and its type
 * converter builds one from a JSON object.
 */
using Models.TypeConverter;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Models.Entities
{
    /// <summary>
    /// A user who follows a task.
    /// </summary>
    [TypeConverter(typeof(JObjectConverter<TaskFollower>))]
    public class TaskFollower : ReflectedModel
    {
        private string _userId;

        [JsonProperty(PropertyName = "userId")]
        public string UserId
        {
            get { return _userId; }
            set { _userId = value; OnPropertyChanged("UserId"); }
        }
    }
}
