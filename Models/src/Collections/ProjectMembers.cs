/*
 * Holds ProjectMember entities with the base Collection's item change forwarding.
 */
using Models.Entities;

namespace Models.Collections
{
    public class ProjectMembers : Collection<ProjectMember>
    {
        public override Model get(string id)
        {
            return null;
        }
    }
}
