/*
 * Holds Project entities with item change forwarding and lookup by Id. It filters them by archived
 * state or by ProjectType, and each filter returns a new Project collection built from the
 * matches.
 */
using Models.Entities;
using Models.Enums;
using System.Collections.Generic;
using System.Linq;

namespace Models.Collections
{
    public class Project : Collection<Entities.Project>
    {
        public Project(List<Entities.Project> list) : base(list)
        {
        }

        public Project() : base()
        {
        }

        public override Model get(string id)
        {
            return this.FirstOrDefault(e => e.Id == id);
        }

        /// <summary>
        /// Only projects whose Archived compares equal to true are kept; filterByNotArchived keeps
        /// those equal to false.
        /// </summary>
        public Project filterByArchived()
        {
            return new Project(this.Where(p => p.Archived == true).ToList());
        }

        public Project filterByNotArchived()
        {
            return new Project(this.Where(p => p.Archived == false).ToList());
        }

        public Project filterByType(ProjectType type)
        {
            return new Project(this.Where(p => p.Type == type).ToList());
        }
    }
}
