/*
 * Checks the entity manager against a loaded ManagerSetup: loading a start-up response, creating
 * entities with and without persistence, removing them, and the cascades that follow when a group
 * is archived, a project member leaves or changes permission group, or a task moves to another
 * project. Several tests only change an entity property or list and then inspect the manager's
 * collections and the test database, so those changes alone must set the cascades off. The
 * constructor gives each test a newly loaded setup.
 */
using System.Collections.Generic;
using System.Linq;
using Models.Entities;
using Models.Enums;
using Tests.Support;
using Xunit;

namespace Tests
{
    public class EntityManagerTests
    {
        private readonly ManagerSetup setup = new ManagerSetup();

        public EntityManagerTests()
        {
            setup.Load();
        }

        /// <summary>
        /// Helpers cast collection lookups to the concrete entity types.
        /// </summary>
        private Project project(string id) { return (Project)setup.Projects.get(id); }

        private Task task(string id) { return (Task)setup.Tasks.get(id); }

        [Fact]
        public void LoadingAStartUpResponseSetsTheUserAndSavesEveryEntityOneTypeAtATime()
        {
            Assert.Equal("user-me", setup.Manager.getAuthenticatedUser().Id);
            Assert.True(setup.Manager.getAuthenticatedUser().Features.CanUseThemes);
            // 16 entities are saved with 8 commits, one per entity type in the response, and no
            // transaction is left open afterwards.
            Assert.Equal(16, setup.Database.Saved.Count);
            Assert.Equal(8, setup.Database.Commits);
            Assert.False(setup.Database.IsInTransaction);
            Assert.Equal("Bob Stone", ((User)setup.Manager.get(EntityType.USER, "user-bob")).Fullname);
            // Contacts in the response are not kept by the manager.
            Assert.Null(setup.Manager.get(EntityType.Contact, "c1"));

            // A task list holding null makes loading throw; the check after it shows the
            // transaction is closed even when loading fails.
            var broken = new List<KeyValuePair<EntityType, dynamic>> { new KeyValuePair<EntityType, dynamic>(EntityType.TASK, new Task[] { null }) };
            Assert.ThrowsAny<System.Exception>(() => setup.Manager.loadEntities(broken));
            Assert.False(setup.Database.IsInTransaction);
        }

        [Fact]
        public void CreateBuildsStoresSavesAndQueuesTheEntity()
        {
            // Keys use the server's camelCase form, and the importance string is converted to the
            // enum value.
            var created = (Task)setup.Manager.create(EntityType.TASK, new Dictionary<string, object>
            {
                { "name", "Call back" }, { "projectId", "p1" }, { "importance", "IMPORTANT" },
            });

            Assert.Same(created, setup.Manager.get(EntityType.TASK, created.Id));
            Assert.Equal(Importance.IMPORTANT, created.Importance);
            // The manager stamps the signed-in user and a creation time, keeps the instance in its
            // collection, saves it, and queues exactly one CREATE_ENTITY event carrying that same
            // object.
            Assert.Equal(ManagerSetup.Me, created.CreatedBy);
            Assert.NotNull(created.CreatedAt);
            Assert.Same(created, setup.Database.Saved[created.Id]);
            Assert.Equal(MessageType.CREATE_ENTITY, setup.Queue.Events.Single().Key);
            Assert.Same(created, setup.Queue.Events.Single().Value);
            // The Contact type gives null instead of an entity.
            Assert.Null(setup.Manager.create(EntityType.Contact, new Dictionary<string, object>()));
        }

        [Fact]
        public void CreateInMemoryNeitherSavesNorQueuesAndAddsOnlyWhenAsked()
        {
            // The third argument true adds the new group to its collection; without it, the group
            // with id g9 from "_id" is built but not added.
            var kept = setup.Manager.createInMemory(EntityType.GROUP, new Dictionary<string, object> { { "name", "Kept" } }, true);
            var loose = setup.Manager.createInMemory(EntityType.GROUP, new Dictionary<string, object> { { "_id", "g9" } });

            Assert.Same(kept, setup.Manager.get(EntityType.GROUP, kept.Id));
            Assert.Equal("g9", loose.Id);
            Assert.Null(setup.Manager.get(EntityType.GROUP, "g9"));
            // Neither call saves to the database or queues an event.
            Assert.False(setup.Database.Saved.ContainsKey(kept.Id));
            Assert.Empty(setup.Queue.Events);
            // A CLR property name such as "Fullname" also works as a key.
            var user = (AuthenticatedUser)setup.Manager.createInMemory(EntityType.AUTHENTICATED_USER, new Dictionary<string, object> { { "_id", "user-zed" }, { "Fullname", "Zed" } });
            Assert.Equal("Zed", user.Fullname);
        }

        [Fact]
        public void RemoveTakesTheEntityOutOfItsCollectionAndTheStore()
        {
            // remove takes the entity itself, not its id.
            setup.Manager.remove(EntityType.REMINDER, setup.Reminders.get("r2"));

            Assert.Null(setup.Manager.get(EntityType.REMINDER, "r2"));
            Assert.False(setup.Database.Saved.ContainsKey("r2"));
        }

        /// <summary>
        /// Setting Archived alone removes g1, its task t1 and t1's reminder r1 from memory and
        /// records r1 as removed from the store, while t2 in group g2 stays.
        /// </summary>
        [Fact]
        public void ArchivingAGroupRemovesItWithItsTasksAndTheirReminders()
        {
            ((Group)setup.Groups.get("g1")).Archived = true;

            Assert.Null(setup.Manager.get(EntityType.GROUP, "g1"));
            Assert.Null(setup.Manager.get(EntityType.TASK, "t1"));
            Assert.Null(setup.Manager.get(EntityType.REMINDER, "r1"));
            Assert.NotNull(setup.Manager.get(EntityType.TASK, "t2"));
            Assert.Contains("r1", setup.Database.Removed);
        }

        [Fact]
        public void TheSignedInUserLeavingAProjectClearsItsTasksRemindersAndGroups()
        {
            // Removing the signed-in user from p2's member list is enough to drop p2 together with
            // its task t3 and t3's reminder r2.
            var members = project("p2").Members;
            members.Remove(members.Single(m => m.UserId == "user-me"));

            Assert.Null(setup.Manager.get(EntityType.PROJECT, "p2"));
            Assert.Null(setup.Manager.get(EntityType.TASK, "t3"));
            Assert.Null(setup.Manager.get(EntityType.REMINDER, "r2"));
            Assert.NotNull(setup.Manager.get(EntityType.PROJECT, "p1"));
        }

        [Fact]
        public void AnotherMemberLeavingAProjectLosesOnlyTheirFollowsAndAssignments()
        {
            // bob also follows t3 in p2, and that follow must survive his leaving p1.
            task("t3").Followers.Add(new TaskFollower { UserId = "user-bob" });
            var members = project("p1").Members;
            // Only bob's assignments and follows on p1 tasks go: t1 keeps user-me and user-cy, and
            // t2, whose only assignee was bob, ends with none.
            members.Remove(members.Single(m => m.UserId == "user-bob"));

            Assert.Equal("user-bob", task("t3").Followers.Single().UserId);
            Assert.Equal(new[] { "user-me" }, task("t1").Assigned.Select(a => a.UserId).ToArray());
            Assert.Equal(new[] { "user-cy" }, task("t1").Followers.Select(f => f.UserId).ToArray());
            Assert.Empty(task("t2").Assigned);
            Assert.NotNull(setup.Manager.get(EntityType.PROJECT, "p1"));
        }

        [Fact]
        public void AMemberMovedToAssignedTasksStopsFollowingTasksNotAssignedToThem()
        {
            // cy keeps following only tasks assigned to cy; cy follows t1 without an assignment
            // there, so only bob remains, and no task is removed.
            project("p1").Members.Single(m => m.UserId == "user-cy").PermissionGroup = PermissionGroup.ASSIGNED_TASKS;

            Assert.Equal(new[] { "user-bob" }, task("t1").Followers.Select(f => f.UserId).ToArray());
            Assert.NotNull(setup.Manager.get(EntityType.TASK, "t2"));
        }

        [Fact]
        public void TheSignedInUserMovedToAssignedTasksKeepsOnlyTheirAssignedTasks()
        {
            // t4 sits in g1 with no assignee, so it must go once the signed-in user is limited to
            // assigned tasks.
            setup.Manager.create(EntityType.TASK, new Dictionary<string, object> { { "_id", "t4" }, { "projectId", "p1" }, { "groupId", "g1" } }, false);
            // bob assigns t1 to the signed-in user, which keeps t1 after the change.
            task("t1").Assigned.Add(new Assignment("user-bob", ManagerSetup.Me));
            project("p1").Members.Single(m => m.UserId == "user-me").PermissionGroup = PermissionGroup.ASSIGNED_TASKS;
            // Assignment changes on a task whose project is unknown must still run without
            // throwing after the permission change.
            var elsewhere = (Task)setup.Manager.create(EntityType.TASK, new Dictionary<string, object> { { "projectId", "nowhere" } }, false);
            elsewhere.Assigned.Add(new Assignment("user-bob", ManagerSetup.Me));
            elsewhere.Assigned.RemoveAt(0);

            // t1, assigned to the signed-in user, stays along with its group g1; t2 and the
            // unassigned t4 go, and group g2 is dropped too.
            Assert.NotNull(setup.Manager.get(EntityType.TASK, "t1"));
            Assert.Null(setup.Manager.get(EntityType.TASK, "t2"));
            Assert.Null(setup.Manager.get(EntityType.GROUP, "g2"));
            Assert.Null(setup.Manager.get(EntityType.TASK, "t4"));
            Assert.NotNull(setup.Manager.get(EntityType.GROUP, "g1"));
        }

        [Fact]
        public void ATaskMovedToAnotherProjectDropsPeopleWhoAreNotMembersThere()
        {
            // Setting ProjectId alone triggers the clean-up and a new save of t1.
            task("t1").ProjectId = "p2";

            // Of t1's people only user-me is a member of p2, so the other assignee and every
            // follower are removed.
            Assert.Equal(new[] { "user-me" }, task("t1").Assigned.Select(a => a.UserId).ToArray());
            Assert.Empty(task("t1").Followers);
            Assert.Contains("t1", setup.Database.Saved.Keys);
        }

        [Fact]
        public void AGroupTakesTheStyleOfItsRootGroup()
        {
            // g3 takes STYLE_3 from its root group, and a null group gives STYLE_10.
            Assert.Equal(GroupStyle.STYLE_3, setup.Manager.getStyleForGroup((Group)setup.Groups.get("g3")));
            Assert.Equal(GroupStyle.STYLE_10, setup.Manager.getStyleForGroup(null));
            setup.Groups.Add(new Group { Id = "g8", ParentId = "gone", Style = GroupStyle.STYLE_6 });
            // A group whose parent id is unknown, or one outside the collection with no parent,
            // keeps its own style.
            Assert.Equal(GroupStyle.STYLE_6, setup.Manager.getStyleForGroup((Group)setup.Groups.get("g8")));
            Assert.Equal(GroupStyle.STYLE_7, setup.Manager.getStyleForGroup(new Group { Id = "g9", Style = GroupStyle.STYLE_7 }));
        }

        [Fact]
        public void CleanupEmptiesEveryCollectionAndForgetsTheUser()
        {
            // cleanup clears all collections and the authenticated user.
            setup.Manager.cleanup();

            Assert.Empty(setup.Tasks);
            Assert.Empty(setup.Projects);
            Assert.Null(setup.Manager.getAuthenticatedUser());
        }
    }
}
