/*
 * Appends unscheduled tasks and groups to the inherited entity list, one entry per setter
 * assignment.
 */
using Models.Collections;
using Models.Enums;
using System.Threading.Tasks;

namespace Services.Network.Response
{
    public class GetUnscheduledTasksResponse : GetResponse
    {
        public Models.Collections.Task Tasks { set { addToEntityList(EntityType.Task, value); } }
        public Group Groups { set { addToEntityList(EntityType.Group, value); } }
    }
}
