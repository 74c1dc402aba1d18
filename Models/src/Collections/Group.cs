/*
 * Holds Group entities with filters that each return a new Group, leaving this one unchanged.
 * findListPositionAfter derives a sort position from the nearest positioned neighbours of a group.
 * getChildGroupAndChildGroups follows parent links to gather a group and all its descendants.
 */
using Models.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Models.Collections
{
    public class Group : Collection<Entities.Group>
    {
        public Group(List<Entities.Group> list) : base(list)
        {
        }
        public Group() : base()
        {
        }

        public override Model get(string id)
        {
            return this.FirstOrDefault(e => e.Id == id);
        }

        public Group filterByProject(String projectId)
        {
            return new Group(this.Where(t => t.ProjectId == projectId).ToList());
        }

        public long findListPositionAfter(string groupId)
        {
            var matchingGroup = this.FirstOrDefault(g => g.Id == groupId);

            // higherValue is the nearest ListPosition above the group's, and lowerValue is the
            // nearest below. If the group has no position, neither comparison holds and both stay
            // null.
            var higherValue = this.Where(g => g.ListPosition > matchingGroup.ListPosition && g.ListPosition != null).OrderBy(g => g.ListPosition).FirstOrDefault();
            var lowerValue = this.Where(g => g.ListPosition < matchingGroup.ListPosition && g.ListPosition != null).OrderByDescending(g => g.ListPosition).FirstOrDefault();

            long result;

            if (lowerValue != null && higherValue != null)
            {
                // The midpoint: with neighbours at 1000 and 3000 this gives 2000.
                result = ((long)higherValue.ListPosition + (long)lowerValue.ListPosition) / 2;
            }
            else if (lowerValue != null)
            {
                // With only a lower neighbour, the result is 1024 past it, so 1000 gives 2024.
                result = (long)lowerValue.ListPosition + 1024;
            }
            else if (higherValue != null)
            {
                // With only a higher neighbour, the result is half of it, so 3000 gives 1500;
                // integer division truncates, so 3001 also gives 1500.
                result = (long)higherValue.ListPosition / 2;
            }
            else
            {
                // With no positioned neighbours, the result is 1024 past the group itself.
                result = (matchingGroup.ListPosition ?? 0) + 1024;
            }

            return result;
        }

        internal Group filterByGroupIds(List<string> list)
        {
            // Keeps this collection's order, not the order of list.
            return new Group(this.Where(g => list.Contains(g.Id)).ToList());
        }

        public Group filterByUnarchived()
        {
            return new Group(this.Where(g => !g.Archived).ToList());
        }

        public Group filterByParent(string parentId)
        {
            return new Group(this.Where(g => g.ParentEntityId == parentId).ToList());
        }

        /// <summary>
        /// Adds the group and then recurses into its children; items are appended to the
        /// joinedGroups passed in, each group once.
        /// </summary>
        public Group getChildGroupAndChildGroups(string id, Group allGroups, Group joinedGroups)
        {
            // The walk is depth first, with each group added before its children, so a parent
            // precedes its descendants; an id missing from allGroups adds null.
            joinedGroups.Add(allGroups.get(id) as Models.Entities.Group);

            Group childGroups = allGroups.filterByParent(id);

            foreach(Entities.Group childGroup in childGroups)
            {
                getChildGroupAndChildGroups(childGroup.Id, allGroups, joinedGroups);
            }

            return joinedGroups;
        }

        public Group filterByHasListPosition()
        {
            return new Group(this.Where(g=>g.hasListPosition()).ToList());
        }

        public Group orderByListPosition()
        {
            // Groups with a null ListPosition sort before all positioned ones, and OrderBy keeps
            // ties in their current order.
            return new Group(this.OrderBy(g => g.ListPosition).ToList());
        }
    }
}
