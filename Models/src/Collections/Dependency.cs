/*
 * Holds Dependency entities with the base Collection's item change forwarding. It finds one by Id
 * or null, and filterByProject copies those with a given ProjectId into a new collection.
 */
using Models.Entities;
using System.Collections.Generic;
using System.Linq;

namespace Models.Collections
{
    public class Dependency : Collection<Entities.Dependency>
    {
        public Dependency(List<Entities.Dependency> list) : base(list)
        {
        }

        public Dependency() : base()
        {
        }

        public override Model get(string id)
        {
            return this.FirstOrDefault(e => e.Id == id);
        }

        public Dependency filterByProject(string id)
        {
            return new Dependency(this.Where(d => d.ProjectId == id).ToList());
        }
    }
}
