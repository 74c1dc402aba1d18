using Models.Enums;
using Newtonsoft.Json;

namespace Models.Entities
{
    /// <summary>
    /// One entry of a task's activity feed.
    /// </summary>
    public class TaskFeedItem : Model
    {
        private string _taskId;

        public TaskFeedItem(object attributes) : base(attributes)
        {
        }

        public TaskFeedItem()
        {
        }

        [JsonProperty(PropertyName = "taskId")]
        public string TaskId
        {
            get { return _taskId; }
            set { _taskId = value; OnPropertyChanged("TaskId"); }
        }

        public override string getType()
        {
            return EntityType.TASK_FEED_ITEM.ToString();
        }
    }

    /// <summary>
    /// The user shown on a feed item's like.
    /// </summary>
    public class TaskFeedItemUser
    {
    }
}
