using System.Collections.Generic;
using System.Linq;
using Models.Entities;

namespace Models.Collections
{

    /// <summary>
    /// Typed collection of task feed items.
    /// </summary>
    public class TaskFeedItem : Collection<Entities.TaskFeedItem>
    {

		public TaskFeedItem(List<Entities.TaskFeedItem> list) : base(list)
        {
        }

        public TaskFeedItem()
            : base()
        {
        }

        /// <summary>
        /// Gets the task feed item with the give identifier
        /// </summary>
        /// <returns>The fist by id.</returns>
        /// <param name="id">Identifier.</param>
        public override Model get(string id)
        {
            // Returns null when no item has the id; the first match wins.
            return this.FirstOrDefault(e => e.Id == id);
        }
    }
}
