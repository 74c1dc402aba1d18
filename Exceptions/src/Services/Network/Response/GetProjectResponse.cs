/*
 * Describes a project fetch reply in which the project, its tasks, groups, reminders, users and
 * dependencies are each appended to the inherited entity list when assigned.
 */
using Models.Collections;
using Models.Entities;
using Models.Enums;
using System.Threading.Tasks;

namespace Services.Network.Response
{
    public class GetProjectResponse : GetResponse
    {

        /// <summary>
        /// This value is stored as a single entity rather than a collection, unlike the other
        /// setters here.
        /// </summary>
        public Models.Entities.Project Project { set { addToEntityList(EntityType.Project, value); } }
        public Models.Collections.Task Tasks { set { addToEntityList(EntityType.Task, value); } }
        public Models.Collections.Group Groups { set { addToEntityList(EntityType.Group, value); } }
        public Models.Collections.Reminder Reminders { set { addToEntityList(EntityType.Reminder, value); } }
        public Models.Collections.User Users { set { addToEntityList(EntityType.User, value); } }
        public Models.Collections.Dependency Dependencies { set { addToEntityList(EntityType.Dependency, value); } }
    }
}
