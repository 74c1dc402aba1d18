/*
 * Gathers the startup payload: the authenticated user, contacts, tasks, groups, users, projects
 * and other collections are appended to the inherited entity list as they are assigned. An
 * undismissed notification count is kept as a plain readable property.
 */
using Models.Collections;
using Models.Entities;
using Models.Enums;
using System.Threading.Tasks;

namespace Services.Network.Response
{
    public class InitResponse : GetResponse
    {
        /**
         * Collections
         */
        public Models.Entities.AuthenticatedUser User { set { addToEntityList(EntityType.AuthenticatedUser, value); } }        
        /// <summary>
        /// EntityType.Contact is not in the order used by getEntities(), so contacts can only be
        /// read via getEntities(EntityType.Contact).
        /// </summary>
        public Models.Collections.Contacts Contact { set { addToEntityList(EntityType.Contact, value); } }        
        public Models.Collections.Task Tasks { set { addToEntityList(EntityType.Task, value); } }
        public Models.Collections.Group Groups { set { addToEntityList(EntityType.Group, value); } }
        public Models.Collections.User Users { set { addToEntityList(EntityType.User, value); } }        
        public Models.Collections.Project Projects { set { addToEntityList(EntityType.Project, value); } }        
        public Models.Collections.Reminder Reminders { set { addToEntityList(EntityType.Reminder, value); } }
        public Models.Collections.Notification Notifications { set { addToEntityList(EntityType.Notification, value); } }
        public Models.Collections.Dependency Dependencies { set { addToEntityList(EntityType.Dependency, value); } }
        /// <summary>
        /// Stored under EntityType.TaskFeed, which sorts last in getEntities().
        /// </summary>
        public Models.Collections.TaskFeedItem TaskFeedItems { set { addToEntityList(EntityType.TaskFeed, value); } }
        /***********************************************/

        public int UndismissedNotificationCount { get; set; }
    }
}
