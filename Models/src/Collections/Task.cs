using System;
using System.Collections.Generic;
using System.Linq;
using Models.Entities;
using Models.Enums;
using Models.Data;
using Models.Interfaces;
using Newtonsoft.Json;

namespace Models.Collections
{

    /// <summary>
    /// Typed task collection; every filter and sort returns a new Task collection built from a
    /// fresh list, leaving this one unchanged.
    /// </summary>
    public class Task : Collection<Entities.Task>
    {

		public Task(List<Entities.Task> list) : base(list)
        {
        }

        public Task()
            : base()
        {
        }

        /// <summary>
        /// Gets the fist Task.
        /// </summary>
        /// <returns>The fist by id.</returns>
        /// <param name="id">Identifier.</param>
        public override Model get(string id)
        {
            // Returns null when no task has the id; if ids repeat, the first match in list order
            // wins.
            return this.FirstOrDefault(e => e.Id == id);
        }

        /// <summary>
        /// Filter the tasks by scheduled.
        /// </summary>
        public Task filterByScheduled()
        {
            // Scheduled tasks are the ones with no project, so any task with a ProjectId is
            // excluded here.
            return new Task(this.Where(t => t.ProjectId == null).ToList());
        }

        /// <summary>
        /// Filter the tasks by project.
        /// </summary>
        /// <param name="projectId">Project identifier.</param>
        public Task filterByProject(string projectId)
        {
            return new Task(this.Where(t => t.ProjectId == projectId).ToList());
        }

        /// <summary>
        /// Filter the tasks by project list position
        /// </summary>
        public Task filterByHasProjectListPosition()
        {
            return new Task(this.Where(t => t.ProjectListPosition.HasValue).ToList());
        }

        /// <summary>
        /// Orders the by projec list position.
        /// </summary>
        /// <returns>The task by project list position.</returns>
        public Task orderByProjectListPosition()
        {
            // Tasks without a ProjectListPosition sort first, because OrderBy puts null nullable
            // ints before any value; use filterByHasProjectListPosition first to drop them.
            return new Task(this.OrderBy(t => t.ProjectListPosition).ToList());
        }

        /// <summary>
        /// Filter the tasks which are not in an archived group.
        /// </summary>
        /// <param name="entityManager">Entity manager.</param>
        public Task filterByNotInArchivedGroup(IEntityManager entityManager)
        {
            // Groups are fetched once and looked up per task through dynamic dispatch, so a
            // missing get method fails only at run time.
            dynamic groups = entityManager.getCollection(EntityType.GROUP);
            return new Task(this.Where(t =>
            {
                // A task with no group is always kept; a task whose group id is not found is
                // dropped, as is one in an archived group.
                if (t.GroupId != null)
                {
                    Entities.Group group = groups.get(t.GroupId) as Entities.Group;
                    return group != null && !group.Archived;
                }
                return true;
            }
            ).ToList());
        }

        /// <summary>
        /// Filter the tasks by has start at.
        /// </summary>
        public Task filterByHasStartAt()
        {
            return new Task(this.Where(t => t.StartAt != null).ToList());
        }

        /// <summary>
        /// Filter the tasks by has due at.
        /// </summary>
        public Task filterByHasDueAt()
        {
            return new Task(this.Where(t => t.DueAt != null).ToList());
        }

        /// <summary>
        /// Filter the tasks by has schedule list position.
        /// </summary>
        public Task filterByHasScheduleListPosition()
        {
            // Counts a schedule entry of any user, not only one for a particular user.
            return new Task(this.Where(t => (t.Schedule != null && t.Schedule.Any(s => s.Value != null && s.Value.ListPosition != null))).ToList());
        }

        /// <summary>
        /// Filter the tasks by Due Date - same day
        /// </summary>
        /// <returns>The by due date.</returns>
        /// <param name="dueDate">Due date.</param>
        public Task filterByDueDate(DateTime dueDate)
        {
            // Compares calendar days only, so a task due at 23:59 matches a dueDate of 00:00 on
            // that day.
            return new Task(this.Where(x => x.DueAt != null && 0 == x.DueAt.Date.Date.CompareTo(dueDate.Date)).ToList());
        }

        /// <summary>
        /// Filter the tasks by Due Date - within the range
        /// </summary>
        /// <returns>The by due date.</returns>
        /// <param name="dueDate1">Due date1.</param>
        /// <param name="dueDate2">Due date2.</param>
        public Task filterByDueDate(DateTime dueDate1, DateTime dueDate2)
        {
            // Both ends are inclusive by day, e.g. range 3rd to 5th keeps tasks due any time on
            // the 3rd, 4th or 5th; if dueDate1 is after dueDate2 nothing matches.
            return new Task(this.Where(x => x.DueAt != null && x.DueAt.Date.Date >= dueDate1.Date && x.DueAt.Date.Date <= dueDate2.Date).ToList());
        }

        /// <summary>
        /// Filter the tasks by effort.
        /// </summary>
        /// <returns>The by efforts.</returns>
        /// <param name="sizes">Sizes.</param>
        public Task filterByEfforts(List<TaskSize> sizes)
        {
            // An empty sizes list gives an empty collection, not all tasks.
            var filteredTasks = new Task();
            foreach (var size in sizes)
            {
                var t = new Task(this.Where(t1 => size == t1.Size).ToList());
                // Union removes duplicates by the element's equality, so a task matching two sizes
                // appears once; result order follows the sizes order, not the source order.
                filteredTasks = new Task(filteredTasks.Union(t).ToList());
            }
            return filteredTasks;
        }

        /// <summary>
        /// Gets the distinct due dates
        /// </summary>
        /// <returns>The distinct due dates.</returns>
		public IList<DateTime> getDistinctDueDates()
		{
            var tasksWithDueDates = this.Where(x => x.DueAt != null).ToList();
            // ToList never yields null, so this always returns a list, empty when no task has a
            // due date.
            if (tasksWithDueDates != null)
			{
                // One entry per calendar day, in the order each day first appears in the
                // collection.
                return tasksWithDueDates.GroupBy(x => x.DueAt.Date.Date).Select(x => x.First().DueAt.Date.Date).ToList();
			}
			return null;
        }

		/// <summary>
		/// Filters by assigned.
		/// </summary>
		/// <returns>The by assigned.</returns>
		/// <param name="userIds">User identifier.</param>
		public Task filterByAssigned(List<string> userIds){
			// Same union scheme as filterByEfforts: any listed user matches, an empty list yields
			// nothing.
			var filteredTasks = new Task();
			foreach(var userId in userIds)
			{
				var t = new Task(this.Where(t1 => t1.Assigned != null && t1.Assigned.FirstOrDefault(ta => ta.UserId == userId) != null).ToList());
				filteredTasks = new Task(filteredTasks.Union(t).ToList());
			}
			return filteredTasks;
		}

        /// <summary>
        /// Filter the tasks by group.
        /// </summary>
        /// <param name="groupId">Group identifier.</param>
        public Task filterByGroup(string groupId)
        {
            return new Task(this.Where(t => t.GroupId == groupId).ToList());
        }

        /// <summary>
        /// Filter the tasks by project and group.
        /// </summary>
        /// <param name="projectId">Project identifier.</param>
        /// <param name="groupId">Group identifier.</param>
        public Task filterByProjectGroup(string projectId, string groupId)
        {
            return new Task(this.Where(t => t.ProjectId == projectId && t.GroupId == groupId).ToList());
        }

        /// <summary>
        /// Filter the tasks by not deleted status.
        /// </summary>
        public Task filterByNotDeleted()
        {
            return new Task(this.Where(t => !t.Deleted).ToList());
        }

        /// <summary>
        /// Filter the tasks by not completed status.
        /// </summary>
        public Task filterByNotCompleted()
        {
            return new Task(this.Where(t => t.Status != TaskStatus.COMPLETED).ToList());
        }

        /// <summary>
        /// Filter the tasks by completed status.
        /// </summary>
        public Task filterByCompleted()
        {
            return new Task(this.Where(t => t.CompletedAt.HasValue && t.Status == TaskStatus.COMPLETED).ToList());
        }

        /// <summary>
        /// Filter the tasks by importance.
        /// </summary>
        public Task filterByImportant()
        {
            return new Task(this.Where(t => t.Importance == Importance.IMPORTANT).ToList());
        }

		/// <summary>
		/// Filter the tasks by search tearm.
		/// </summary>
		/// <param name="searchTerm">Search term.</param>
		public Task filterBySearchTerm(string searchTerm)
		{
			// Case-insensitive substring match under the current culture; tasks without a name
			// never match, and a null searchTerm throws.
			return new Task(this.Where(t => !String.IsNullOrEmpty(t.Name) && t.Name.IndexOf(searchTerm, 0, StringComparison.CurrentCultureIgnoreCase) != -1).ToList());
		}

        /// <summary>
        /// Order the tasks by the user's list position for the given attribute.
        /// </summary>
        /// <param name="userId">User identifier.</param>
        /// <param name="attribute">Attribute.</param>
        /// <param name="descending">If set to <c>true</c> descending.</param>
        public Task sortByScheduleListPosition(string userId, string attribute, bool descending = false)
        {
            // Any attribute other than "start" falls through to the due-date position, and a null
            // attribute throws.
            if (attribute.Equals("start"))
            {
                return sortByStartScheduleListPosition(userId, descending);
            }
            return sortByDueScheduleListPosition(userId, descending);
        }

        /// <summary>
        /// Order the tasks by the user's list position for the given attribute DueAt
        /// </summary>
        /// <param name="userId">User identifier.</param>
        /// <param name="descending">If set to <c>true</c> descending.</param>
        private Task sortByDueScheduleListPosition(string userId, bool descending)
        {
            if (descending)
            {
                // Descending sends tasks with no entry for the user, or no position, to the end by
                // using 0.
                return new Task(this.OrderByDescending(t =>
                {
                    if (t.Schedule != null)
                    {
                        var schedule = t.Schedule.FirstOrDefault(s => s.Key == userId);
                        if (schedule.Value != null)
                        {
                            return t.Schedule.FirstOrDefault(s => s.Key == userId).Value.DueAtListPosition ?? 0;
                        }
                        return 0;
                    }
                    return 0;
                }
                ).ToList<Entities.Task>());
            }
            return new Task(this.OrderBy(t =>
            {
                if (t.Schedule != null)
                {
                    var schedule = t.Schedule.FirstOrDefault(s => s.Key == userId);
                    if (schedule.Value != null)
                    {
                        return t.Schedule.FirstOrDefault(s => s.Key == userId).Value.DueAtListPosition ?? 0;
                    }
                    // In ascending order int.MaxValue pushes tasks without an entry for this user
                    // to the end; a present entry with a null position still sorts as 0.
                    return int.MaxValue;
                }
                return int.MaxValue;
            }
            ).ToList<Entities.Task>());
        }

        /// <summary>
        /// Order the tasks by the user's list position for the given attribute ListPosition (by default).
        /// </summary>
        /// <param name="userId">User identifier.</param>
        /// <param name="descending">If set to <c>true</c> descending.</param>
        private Task sortByStartScheduleListPosition(string userId, bool descending)
        {
            if (descending)
            {
                return new Task(this.OrderByDescending(t =>
                {
                    if (t.Schedule != null)
                    {
                        var schedule = t.Schedule.FirstOrDefault(s => s.Key == userId);
                        if (schedule.Value != null)
                        {
                            return t.Schedule.FirstOrDefault(s => s.Key == userId).Value.ListPosition ?? 0;
                        }
                        return 0;
                    }
                    return 0;
                }
                ).ToList<Entities.Task>());
            }
            return new Task(this.OrderBy(t =>
            {
                if (t.Schedule != null)
                {
                    var schedule = t.Schedule.FirstOrDefault(s => s.Key == userId);
                    if (schedule.Value != null)
                    {
                        return t.Schedule.FirstOrDefault(s => s.Key == userId).Value.ListPosition ?? 0;
                    }
                    return int.MaxValue;
                }
                return int.MaxValue;
            }
            ).ToList<Entities.Task>());
        }

        /// <summary>
        /// Filter the tasks by the user's follower.
        /// </summary>
        /// <param name="userId">User identifier.</param>
        public Task filterByFollower(string userId)
        {
            // Followers must not be null, or the filter throws.
            return new Task(this.Where(t => t.Followers.Where(f => f.UserId == userId).ToList().Count > 0).ToList());
        }

        /// <summary>
        /// Filter the tasks by not assigned to a given user
        /// </summary>
        /// <param name="userId">User identifier.</param>
        internal Task filterByNotAssigned(string userId)
        {
            return new Task(this.Where(t =>
             {
                if (t.Assigned == null || t.Assigned.All(ta => ta.UserId != userId))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }).ToList());
        }

        /// <summary>
        /// Filter the tasks by assigned to a given user
        /// </summary>
        /// <param name="userId">User identifier.</param>
        internal Task filterByAssigned(string userId)
        {
            return new Task(this.Where(t =>
             {
                if (t.Assigned != null && t.Assigned.Any(ta => ta.UserId == userId))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }).ToList());
        }

        /// <summary>
        /// Gets the group identifiers.
        /// </summary>
        /// <returns>The group identifiers.</returns>
        internal List<string> getGroupIds()
        {
            // One id per task in list order, with duplicates and nulls for ungrouped tasks kept.
            return this.Select(t => t.GroupId).ToList();
        }

        public Task filterByHasTags()
        {
            // Tags and Attachments are read without a null check, so a task with either one null
            // makes these filters throw.
            return new Task(this.Where(t => t.Tags.Count > 0).ToList());
        }

        public Task filterByHasAttachment()
        {
            return new Task(this.Where(t => t.Attachments.Count > 0).ToList());
        }

        public Task filterByStatus(Enums.TaskStatus statusIn)
        {
            return new Task(this.Where(t => t.Status == statusIn).ToList());
        }

		/// <summary>
		/// Filter the tasks by tags
		/// </summary>
		public Task filterByTag(string tag)
		{
			// Tag matching is exact and case-sensitive, unlike the search term filter.
			return new Task(this.Where(t => t.Tags.Contains(tag)).ToList());
		}
	}
}
