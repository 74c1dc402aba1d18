/*
 * Holds Notification entities with item change forwarding and lookup by Id. It splits them by
 * their Dismissed flag, and each filter returns a new Notification collection while this one stays
 * unchanged.
 */
using Models.Entities;
using System.Collections.Generic;
using System.Linq;

namespace Models.Collections
{
    public class Notification : Collection<Entities.Notification>
    {
        public Notification(List<Entities.Notification> list) : base(list)
        {
        }

        public Notification() : base()
        {
        }

        public override Model get(string id)
        {
            return this.FirstOrDefault(e => e.Id == id);
        }

        public Notification filterByUndismissed()
        {
            return new Notification(this.Where(n => n.Dismissed == false).ToList());
        }

        public Notification filterByDismissed()
        {
            return new Notification(this.Where(n => n.Dismissed == true).ToList());
        }
    }
}
