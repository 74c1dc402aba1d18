/*
 * Defines the shared response bases: ClientResponse carries a channel id and sequence number, and
 * GetResponse keeps a list of typed entity collections. Derived responses push collections into
 * that list through addToEntityList from write-only setters. Callers read the collections back
 * either all at once, reordered by entity type, or one type at a time.
 */
using Models.Collections;
using Models.Entities;
using Models.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Services.Network.Response
{
    /**
     * Basic response.  Contains the stuff everyone has.
     */
    public class ClientResponse
    {
        public string ChannelId { get; set; }
        public string SequenceNumber { get; set; }
    }

    /**
     * Get response has an array of entities as well.
     */
    public class GetResponse
    {
        /// <summary>
        /// Kept in insertion order, and may hold several entries of the same type because each
        /// setter call appends.
        /// </summary>
        protected List<KeyValuePair<EntityType, object>> entities = new List<KeyValuePair<EntityType, object>>(); 
        
        public List<KeyValuePair<EntityType, object>> getEntities()
        {
            return sortedEntities(entities);
        }

        private List<KeyValuePair<EntityType, object>> sortedEntities(List<KeyValuePair<EntityType, object>> entities)
        {
            List<KeyValuePair<EntityType, object>> sortedEntities = new List<KeyValuePair<EntityType, object>>();

            // This is the fixed output order, and any type not listed here, such as Contact, is
            // left out of the sorted result.
            EntityType[] entityTypes = new EntityType[]
            {
                EntityType.AuthenticatedUser,
                EntityType.User,
                EntityType.Project,
                EntityType.Dependency,
                EntityType.Notification,
                EntityType.Group,
                EntityType.Task,
                EntityType.Reminder,
                EntityType.TaskFeed,
            };

            foreach (EntityType type in entityTypes)
            {
                // Within one type, entries keep their insertion order, so Task, User, Task comes
                // out as User, Task, Task.
                foreach (KeyValuePair<EntityType, object> entity in entities)
                {
                    if (entity.Key == type)
                    {
                        sortedEntities.Add(entity);
                    }
                }
            }

            return sortedEntities;
        }

        public object getEntities(EntityType entityType)
        {
            // Returns only the first entry of the given type, or null if none was added.
            foreach(KeyValuePair<EntityType, object> entity in entities)
            {
                if (entity.Key == entityType)
                {
                    return entity.Value;
                }
            }

            return null;
        }

        protected void addToEntityList(EntityType entityType, object value)
        {
            KeyValuePair<EntityType, object> newEntity = new KeyValuePair<EntityType, object>(entityType, value);
            entities.Add(newEntity);                   
        }
    }
}
