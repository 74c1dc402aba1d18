/*
 * Builds a single-task reply whose task and group arrive as single entities and are wrapped in
 * one-element collections, so readers of the entity list get the same collection shape as in other
 * responses.
 */
using Models.Collections;
using Models.Enums;
using System.Threading.Tasks;

namespace Services.Network.Response
{
    public class GetTaskResponse : GetResponse
    {
        public Models.Entities.Task Task
        {
            set
            {
                // A fresh collection is made for each assignment, so setting Task twice adds two
                // entries.
                Models.Collections.Task tasks = new Models.Collections.Task();
                tasks.Add(value);
                addToEntityList(EntityType.Task, tasks);
            }
        }

        public Models.Entities.Group Group
        {
            set
            {
                // A null group adds no entry at all.
                if (value != null)
                {
                    Models.Collections.Group groups = new Models.Collections.Group();
                    groups.Add(value);
                    addToEntityList(EntityType.Group, groups);
                }
            }
        }

        public Models.Collections.Reminder Reminders { set { addToEntityList(EntityType.Reminder, value); } }
        public Models.Collections.Dependency Depedencies { set { addToEntityList(EntityType.Dependency, value); } }
    }
}
