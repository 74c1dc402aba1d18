/*
 * Holds Reminder entities with item change forwarding and lookup by Id. It selects the reminders
 * of one task or of several tasks, each time returning a new collection.
 */
using Models.Entities;
using System.Collections.Generic;
using System.Linq;

namespace Models.Collections
{
    public class Reminder : Collection<Entities.Reminder>
    {
        public Reminder(List<Entities.Reminder> list) : base(list)
        {
        }

        public Reminder() : base()
        {
        }

        public override Model get(string id)
        {
            return this.FirstOrDefault(e => e.Id == id);
        }

        public Reminder filterByTask(string taskId)
        {
            return new Reminder(this.Where(t => t.TaskId == taskId).ToList());
        }

        public Reminder filterByTasks(List<string> taskIds)
        {
            // Keeps reminders whose TaskId appears in taskIds; an empty list yields an empty
            // collection.
            return new Reminder(this.Where(t => taskIds.Contains(t.TaskId)).ToList());
        }
    }
}
