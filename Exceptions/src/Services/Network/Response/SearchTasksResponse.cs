/*
 * Carries search results as task, group and reminder collections appended to the inherited entity
 * list, together with a More flag.
 */
using Models.Collections;
using Models.Enums;
using System.Threading.Tasks;

namespace Services.Network.Response
{
    public class SearchTasksResponse : GetResponse
    {
        /**
         * Collections
         */
        public Models.Collections.Task Tasks { set { addToEntityList(EntityType.Task, value); } }
        /// <summary>
        /// In the sorted list, groups come before tasks and reminders come after them.
        /// </summary>
        public Group Groups { set { addToEntityList(EntityType.Group, value); } }
        public Reminder Reminders { set { addToEntityList(EntityType.Reminder, value); } }
        /***********************************************/

        public bool More { get; set; }
    }
}
