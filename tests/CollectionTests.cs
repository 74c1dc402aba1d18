/*
 * Checks the query methods of the task, group, project, notification, reminder and dependency
 * collections, plus the per-project Filter, against one data set loaded through ManagerSetup. Each
 * test class creates and loads a new setup in its constructor, and xUnit makes a new class
 * instance for every test, so changes such as added schedule entries do not leak between tests.
 * Expected id arrays are compared in order, so they also fix the order each query returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Models.Data;
using Models.Entities;
using Models.Enums;
using Tests.Support;
using Xunit;

namespace Tests
{
    public class TaskCollectionTests
    {
        private readonly ManagerSetup setup = new ManagerSetup();
        private readonly Models.Collections.Task tasks;

        /// <summary>
        /// Load must run before any query; tasks is taken from the loaded setup.
        /// </summary>
        public TaskCollectionTests()
        {
            setup.Load();
            tasks = setup.Tasks;
        }

        /// <summary>
        /// Reduces results to ids so assertions compare only membership and order.
        /// </summary>
        private static string[] ids(IEnumerable<Models.Entities.Task> found)
        {
            return found.Select(t => t.Id).ToArray();
        }

        [Fact]
        public void FiltersByProjectGroupStatusAndImportance()
        {
            // In the loaded data t1 and t2 belong to p1 and t3 does not; t2 is the one in group
            // g2, t3 is the only completed task, and t1 is the only in-progress and the only
            // important one.
            Assert.Equal(new[] { "t1", "t2" }, ids(tasks.filterByProject("p1")));
            Assert.Equal(new[] { "t2" }, ids(tasks.filterByProjectGroup("p1", "g2")));
            Assert.Equal(new[] { "t3" }, ids(tasks.filterByCompleted()));
            Assert.Equal(new[] { "t1", "t2" }, ids(tasks.filterByNotCompleted()));
            Assert.Equal(new[] { "t1" }, ids(tasks.filterByStatus(TaskStatus.IN_PROGRESS)));
            Assert.Equal(new[] { "t1" }, ids(tasks.filterByImportant()));
        }

        [Fact]
        public void FiltersByDueDayAndRangeAndListsDistinctDueDays()
        {
            // A single date matches tasks due on that day, here only t1.
            Assert.Equal(new[] { "t1" }, ids(tasks.filterByDueDate(new DateTime(2026, 3, 5))));
            // The range includes both end days, so t2, due on the later day, is kept along with
            // t1.
            Assert.Equal(new[] { "t1", "t2" }, ids(tasks.filterByDueDate(new DateTime(2026, 3, 5), new DateTime(2026, 3, 7))));
            // A range whose start lies after its end matches nothing rather than being swapped.
            Assert.Empty(tasks.filterByDueDate(new DateTime(2026, 3, 7), new DateTime(2026, 3, 5)));
            // Due days come back ascending, once each.
            Assert.Equal(new[] { new DateTime(2026, 3, 5), new DateTime(2026, 3, 7) }, tasks.getDistinctDueDates());
        }

        [Fact]
        public void EffortAndAssignedFiltersKeepTasksMatchingAnyValue()
        {
            // A task matches if its effort or assignee is any one of the listed values.
            Assert.Equal(new[] { "t1", "t2" }, ids(tasks.filterByEfforts(new List<TaskSize> { TaskSize.SMALL, TaskSize.LARGE })));
            // An empty list of efforts matches no task, not every task.
            Assert.Empty(tasks.filterByEfforts(new List<TaskSize>()));
            Assert.Equal(new[] { "t1", "t2" }, ids(tasks.filterByAssigned(new List<string> { "user-me", "user-bob" })));
            Assert.Equal(new[] { "t2" }, ids(tasks.filterByFollower("user-me")));
        }

        [Fact]
        public void AnAssignmentMadeByOneUserAssignsTheOther()
        {
            // Assignment takes the assigning user first and the assignee second: bob assigns cy
            // here, so the assignee filter finds t3 under cy while ByUserId stays bob.
            var task = (Models.Entities.Task)tasks.get("t3");
            task.Assigned.Add(new Assignment("user-bob", "user-cy"));

            Assert.Equal(new[] { "t3" }, ids(tasks.filterByAssigned(new List<string> { "user-cy" })));
            Assert.Equal("user-bob", task.Assigned[0].ByUserId);
        }

        [Fact]
        public void FiltersByTagsAttachmentsAndSearchTerm()
        {
            // Tag matching is case-sensitive ("Email" finds nothing) while the search term is not
            // ("REPORT" finds t1).
            Assert.Equal(new[] { "t1" }, ids(tasks.filterByTag("email")));
            Assert.Empty(tasks.filterByTag("Email"));
            Assert.Equal(new[] { "t1" }, ids(tasks.filterByHasTags()));
            Assert.Equal(new[] { "t2" }, ids(tasks.filterByHasAttachment()));
            Assert.Equal(new[] { "t1" }, ids(tasks.filterBySearchTerm("REPORT")));
        }

        /// <summary>
        /// Only t1 and t2 get a schedule for user-me; t3's entry belongs to user-bob, so for
        /// user-me it has no position.
        /// </summary>
        [Fact]
        public void SortsByTheUsersScheduleListPositions()
        {
            ((Models.Entities.Task)tasks.get("t1")).Schedule["user-me"] = new ScheduleObject { ListPosition = 20, DueAtListPosition = 1 };
            ((Models.Entities.Task)tasks.get("t2")).Schedule["user-me"] = new ScheduleObject { ListPosition = 10, DueAtListPosition = 2 };
            ((Models.Entities.Task)tasks.get("t3")).Schedule["user-bob"] = new ScheduleObject { ListPosition = 1 };

            // "start" orders by ListPosition, putting t2 (10) before t1 (20), and the task without
            // a position for this user goes last.
            Assert.Equal(new[] { "t2", "t1", "t3" }, ids(tasks.sortByScheduleListPosition("user-me", "start")));
            // "due" orders by DueAtListPosition instead: t1 (1), t2 (2), then t3.
            Assert.Equal(new[] { "t1", "t2", "t3" }, ids(tasks.sortByScheduleListPosition("user-me", "due")));
            // With the extra flag set, the "due" sort returns the ListPosition order t2, t1, t3.
            Assert.Equal(new[] { "t2", "t1", "t3" }, ids(tasks.sortByScheduleListPosition("user-me", "due", true)));
            // A schedule entry for any user counts, so t3 with only bob's entry is kept.
            Assert.Equal(new[] { "t1", "t2", "t3" }, ids(tasks.filterByHasScheduleListPosition()));
        }

        [Fact]
        public void DropsTasksOfArchivedOrUnknownGroups()
        {
            // This setup is not loaded, so only the two groups added here are known to its
            // manager.
            var fresh = new ManagerSetup();
            fresh.Groups.Add(new Group { Id = "open" });
            fresh.Groups.Add(new Group { Id = "shut", Archived = true });
            var list = new Models.Collections.Task(new List<Models.Entities.Task>
            {
                new Models.Entities.Task { Id = "a", GroupId = "open" },
                new Models.Entities.Task { Id = "b", GroupId = "shut" },
                new Models.Entities.Task { Id = "c", GroupId = "gone" },
                new Models.Entities.Task { Id = "d" },
            });

            // a is in an open group and d has no group id, so both stay; b's group is archived and
            // c's group id is unknown to the manager, so both go.
            Assert.Equal(new[] { "a", "d" }, ids(list.filterByNotInArchivedGroup(fresh.Manager)));
        }
    }

    public class FilterTests
    {
        private readonly ManagerSetup setup = new ManagerSetup();
        /// <summary>
        /// One Filter collection holds a filter per project id; apply takes that id and the task
        /// collection to filter.
        /// </summary>
        private readonly Models.Collections.Filter filters = new Models.Collections.Filter();

        public FilterTests()
        {
            setup.Load();
        }

        private string[] apply()
        {
            return filters.apply("p1", setup.Tasks).Select(t => t.Id).ToArray();
        }

        [Fact]
        public void EachCriterionOfAProjectsFilterNarrowsTheTasks()
        {
            var filter = filters.getFilter("p1");
            // With no criteria set, the filter for p1 passes every task given, t3 included.
            Assert.Equal(new[] { "t1", "t2", "t3" }, apply());

            // Each criterion is set alone and then cleared, so every expectation reflects one
            // criterion at a time.
            filter.Important = true;
            Assert.Equal(new[] { "t1" }, apply());
            filter.clear();

            filter.Status = TaskStatus.NOT_STARTED;
            Assert.Equal(new[] { "t2" }, apply());
            // Setting Status to COMPLETED leaves all three tasks, as with no status criterion.
            filter.Status = TaskStatus.COMPLETED;
            Assert.Equal(new[] { "t1", "t2", "t3" }, apply());
            filter.clear();

            filter.Attachments = true;
            Assert.Equal(new[] { "t2" }, apply());
            filter.clear();

            filter.Tags.Add("email");
            Assert.Equal(new[] { "t1" }, apply());
            filter.clear();

            filter.Assigned.Add(new User { Id = "user-me" });
            Assert.Equal(new[] { "t1" }, apply());
            filter.clear();

            // Words combine as all-of: "launch" and "plan" together match t2, and adding "report"
            // leaves no task containing all three.
            filter.Words.Add("launch");
            filter.Words.Add("plan");
            Assert.Equal(new[] { "t2" }, apply());
            filter.Words.Add("report");
            Assert.Empty(apply());
            filter.clear();

            // MEDIUM effort matches only t3, which lies outside p1, so the filter key alone does
            // not limit tasks to that project.
            filter.Effort.Add(TaskSize.MEDIUM);
            Assert.Equal(new[] { "t3" }, apply());
        }

        [Fact]
        public void SeveralSelectedProjectsKeepTheTasksOfEach()
        {
            var filter = filters.getFilter("p1");
            // Selected projects combine as any-of: p1 alone keeps t1 and t2, and adding p2 brings
            // back t3.
            filter.Projects.Add((Project)setup.Projects.get("p1"));
            Assert.Equal(new[] { "t1", "t2" }, apply());

            filter.Projects.Add((Project)setup.Projects.get("p2"));
            Assert.Equal(new[] { "t1", "t2", "t3" }, apply());
        }

        [Fact]
        public void ClearingAFilterLeavesItUnapplied()
        {
            var filter = filters.getFilter("p1");
            var raised = new List<string>();
            // Records every property-change name, showing that adding to the Effort and Tags
            // collections raises IsApplied.
            filter.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            Assert.False(filter.IsApplied);

            filter.Effort.Add(TaskSize.SMALL);
            filter.Tags.Add("email");
            Assert.True(filter.IsApplied);
            Assert.Contains("IsApplied", raised);

            // clear resets the same filter object in place, and getFilter keeps returning that
            // instance for p1.
            filter.clear();
            Assert.False(filter.IsApplied);
            Assert.Same(filter, filters.getFilter("p1"));
        }
    }

    public class GroupAndOtherCollectionTests
    {
        private readonly ManagerSetup setup = new ManagerSetup();

        public GroupAndOtherCollectionTests()
        {
            setup.Load();
        }

        [Fact]
        public void APositionAfterAGroupLiesBetweenItsNeighbours()
        {
            // Positions are spaced 1000 apart so the expected results below can be read against
            // them.
            var groups = new Models.Collections.Group(new List<Group>
            {
                new Group { Id = "a", ListPosition = 1000 },
                new Group { Id = "b", ListPosition = 2000 },
                new Group { Id = "c", ListPosition = 3000 },
            });

            Assert.Equal(2000, groups.findListPositionAfter("b"));
            Assert.Equal(3024, groups.findListPositionAfter("c"));
            Assert.Equal(2024, new Models.Collections.Group(new List<Group> { new Group { Id = "a", ListPosition = 1000 } }).findListPositionAfter("a"));
        }

        [Fact]
        public void AGroupsDescendantsAreGatheredOnceEach()
        {
            // The third argument is an empty collection that gathers the results; g1 itself comes
            // first, then its descendants g2 and g3, each once.
            var joined = setup.Groups.getChildGroupAndChildGroups("g1", setup.Groups, new Models.Collections.Group());

            Assert.Equal(new[] { "g1", "g2", "g3" }, joined.Select(g => g.Id).ToArray());
            // filterByParent keeps only direct children, so g3, which sits under g2, is left out.
            Assert.Equal(new[] { "g2" }, setup.Groups.filterByParent("g1").Select(g => g.Id).ToArray());
            // Reversing the ascending order gives g3, g2, g1, so ascending list position runs g1,
            // g2, g3 for the p1 groups that have a position.
            Assert.Equal(new[] { "g3", "g2", "g1" }, setup.Groups.filterByProject("p1").filterByHasListPosition()
                .orderByListPosition().Reverse().Select(g => g.Id).ToArray());
        }

        [Fact]
        public void ProjectNotificationReminderAndDependencyFilters()
        {
            // p2 is both the archived project and the template, and p1 the only active one.
            Assert.Equal("p2", setup.Projects.filterByArchived().Single().Id);
            Assert.Equal("p1", setup.Projects.filterByNotArchived().Single().Id);
            Assert.Equal("p2", setup.Projects.filterByType(ProjectType.TEMPLATE).Single().Id);

            Models.Collections.Notification notifications = setup.Manager.getCollection(EntityType.NOTIFICATION);
            // n1 is the only undismissed notification and n2 the only dismissed one.
            Assert.Equal("n1", notifications.filterByUndismissed().Single().Id);
            Assert.Equal("n2", notifications.filterByDismissed().Single().Id);

            Assert.Equal("r1", setup.Reminders.filterByTask("t1").Single().Id);
            // r1 belongs to t1 and r2 to t3, so asking for both tasks returns two reminders.
            Assert.Equal(2, setup.Reminders.filterByTasks(new List<string> { "t1", "t3" }).Count);

            Models.Collections.Dependency dependencies = setup.Manager.getCollection(EntityType.DEPENDENCY);
            // The only dependency in p1 has t2 as its successor.
            Assert.Equal("t2", dependencies.filterByProject("p1").Single().SuccessorTaskId);
        }
    }
}
