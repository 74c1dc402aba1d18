/*
 * Builds models from an EntityType and raw attributes, then fills in missing identity fields. Each
 * known type calls its own attributes constructor. A type with no case gives null before any
 * defaults are applied. Otherwise a new GUID id, the local creation time and the current user's id
 * fill in whatever is missing.
 */
using Models.Enums;
using System;
using System.Threading.Tasks;

using Offline_Data.Interfaces;

namespace Models.Entities.Manager
{
    public class EntityCreator
    {
        /// <summary>
        /// Supplies the current user whose id becomes CreatedBy for new models.
        /// </summary>
        IUserDataService userDataService;

        public EntityCreator(IUserDataService userDataServiceIn)
        {
            userDataService = userDataServiceIn;
        }

        /// <summary>
        /// Attributes are dynamic, so the matching constructor overload is chosen at runtime.
        /// </summary>
        public Model buildEntity(EntityType type, dynamic attributes)
        {
            Model newModel = null;

            switch (type)
            {
                case EntityType.TASK_FEED_ITEM:
                    newModel = new TaskFeedItem(attributes);
                    break;
                case EntityType.GROUP:
                    newModel = new Group(attributes);
                    break;
                case EntityType.PROJECT:
                    newModel = new Project(attributes);
                    break;
                case EntityType.TASK:
                    newModel = new Task(attributes);
                    break;
                case EntityType.AUTHENTICATED_USER:
                    newModel = new AuthenticatedUser(attributes);
                    break;
                case EntityType.USER:
                    newModel = new User(attributes);
                    break;
                case EntityType.NOTIFICATION:
                    newModel = new Notification(attributes);
                    break;
                case EntityType.REMINDER:
                    newModel = new Reminder(attributes);
                    break;
                case EntityType.DEPENDENCY:
                    newModel = new Dependency(attributes);
                    break;
                default:
                    break;
            }

            // Unknown types return null here, so callers must check the result.
            if (newModel == null)
            {
                return null;
            }

            if (newModel.Id == null)
            {
                newModel.Id = Guid.NewGuid().ToString();
            }

            if (!newModel.CreatedAt.HasValue)
            {
                // Uses local time, not UTC.
                newModel.CreatedAt = DateTime.Now;
            }

            if (newModel.CreatedBy == null)
            {
                // Runs only when CreatedBy is missing, and then needs userDataService.User to be
                // set.
                newModel.CreatedBy = userDataService.User._id;
            }

            return newModel;
        }
    }
}
