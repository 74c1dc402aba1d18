/*
 * Collects completed tasks, groups and dependencies into the entity list inherited from
 * GetResponse, and carries a More flag alongside them.
 */
using Models.Collections;
using Models.Enums;
using System.Threading.Tasks;

namespace Exceptions.Result
{
    public class GetCompletedTasksResponse : Services.Network.Response.GetResponse
    {
        /**
         * Collections
         */
        public Models.Collections.Task Tasks { set { addToEntityList(EntityType.Task, value); } }
        /// <summary>
        /// These setters are write-only and each assignment appends another entry, so the values
        /// are read back through getEntities.
        /// </summary>
        public Group Groups { set { addToEntityList(EntityType.Group, value); } }
        public Dependency Dependencies { set { addToEntityList(EntityType.Dependency, value); } }
        /***********************************************/

        public bool More { get; set; }
    }
}
