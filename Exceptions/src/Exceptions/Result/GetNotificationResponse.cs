/*
 * Appends notifications and task feed items to the inherited entity list through write-only
 * setters, and keeps a More flag.
 */
using Models.Collections;
using Models.Enums;

namespace Exceptions.Result
{
    public class GetNotificationResponse : Services.Network.Response.GetResponse
    {      
        public Notification Notifications { set { addToEntityList(EntityType.Notification, value); } }
        public TaskFeedItem TaskFeedItems { set { addToEntityList(EntityType.TaskFeed, value); } }
        public bool More { get; set; }
    }
}
