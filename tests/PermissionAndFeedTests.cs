/*
 * Exercises the permission lookup and the per-task feed against an entity manager built by
 * ManagerSetup. The permission tests load the start-up data first, so every lookup runs on the
 * projects, tasks and comments read from Data/init.json. The feed test instead starts from empty
 * collections, adds items by hand and watches one task's feed list follow the shared
 * TASK_FEED_ITEM collection. A recording IFeedItemEvents implementation captures each task id the
 * feed manager asks to have loaded, so the test can wait for those requests.
 */
using System;
using System.Collections.Concurrent;
using Models.Data;
using Models.Entities;
using Models.Entities.Permissions;
using Models.Enums;
using Models.Interfaces;
using Tests.Support;
using ViewModels.Views.Windows;
using Xunit;

namespace Tests
{
    public class PermissionManagerTests
    {
        private readonly ManagerSetup setup = new ManagerSetup();
        private readonly PermissionManager permissions;

        /// <summary>
        /// xUnit creates a new instance of the class for each test, so each test gets its own
        /// freshly loaded manager and permission lookup.
        /// </summary>
        public PermissionManagerTests()
        {
            setup.Load();
            permissions = new PermissionManager(setup.Manager);
        }

        [Fact]
        public void APermissionIsFoundByShorteningItsKeyAndIsNoWhenMissing()
        {
            // task/move/anywhere is expected to be granted for p1 through a shorter key.
            // project/archive is a denial with a reason, and asking for project/archive/now
            // returns that same reason, so the lookup drops trailing segments until it finds an
            // entry.
            Assert.True(permissions.hasPermission("task/move/anywhere", "p1"));
            Assert.False(permissions.hasPermission("project/archive", "p1"));
            Assert.Equal("Only the owner may archive", permissions.getPermissionReason("project/archive/now", "p1"));
            // member/add has no entry for p1: hasPermission gives false and getPermissionReason
            // gives an empty string, but getPermission throws MissingFieldException, so callers
            // that need the permission object must check first.
            Assert.False(permissions.hasPermission("member/add", "p1"));
            Assert.Equal(string.Empty, permissions.getPermissionReason("member/add", "p1"));
            Assert.Throws<MissingFieldException>(() => permissions.getPermission("member/add", "p1"));
            // For project p2, and for a project id that does not exist, the task key still yields
            // a permission whose Value is NO instead of throwing.
            Assert.Equal("NO", permissions.getPermission("task", "p2").Value);
            Assert.Equal("NO", permissions.getPermission("task", "nowhere").Value);
        }

        [Fact]
        public void TaskPermissionsFollowTheTasksCreatorAndTheCommentsAuthor()
        {
            // The expected results come from the tasks loaded from init.json: t1 may be viewed but
            // not edited, and t2 may be edited.
            Assert.True(permissions.hasTaskPermission("task/view", "t1"));
            Assert.True(permissions.hasTaskPermission("task/edit", "t2"));
            Assert.False(permissions.hasTaskPermission("task/edit", "t1"));
            // Editing a comment needs a comment id. With k1 the check passes, but without an id or
            // with an unknown one it fails, and an unknown task id refuses even a view.
            Assert.True(permissions.hasTaskPermission("task/comment/edit", "t1", "k1"));
            Assert.False(permissions.hasTaskPermission("task/comment/edit", "t1"));
            Assert.False(permissions.hasTaskPermission("task/comment/edit", "t1", "missing"));
            Assert.False(permissions.hasTaskPermission("task/view", "missing"));
        }
    }

    public class FeedItemManagerTests
    {
        /// <summary>
        /// BlockingCollection lets the test wait, through TryTake with a timeout, for a request
        /// that may be raised on another thread.
        /// </summary>
        private class FeedLoader : IFeedItemEvents
        {
            public BlockingCollection<string> Requests = new BlockingCollection<string>();

            public void getFeedItems(TaskFeedInformation feedInformation, string taskId) { Requests.Add(taskId); }
        }

        [Fact]
        public void EachTaskHasOneFeedWithNewItemsFirst()
        {
            // Load is not called here, so every collection starts empty and only the items added
            // below exist.
            var setup = new ManagerSetup();
            var loader = new FeedLoader();
            var feeds = new FeedItemManager(setup.Manager) { FeedItemEvents = loader };
            // This is the same collection instance the manager holds, and adding to it is how new
            // items reach the per-task feed.
            Models.Collections.TaskFeedItem all = setup.Manager.getCollection(EntityType.TASK_FEED_ITEM);

            // Asking for more items before any feed for t1 exists throws, so getFeedItems has to
            // be called first.
            Assert.Throws<InvalidOperationException>(() => feeds.getMoreFeedItems("t1", null));
            var feed = feeds.getFeedItems("t1");
            // A second call returns the same list object, so each task has a single live feed.
            Assert.Same(feed, feeds.getFeedItems("t1"));
            string requested;
            Assert.True(loader.Requests.TryTake(out requested, 5000));
            Assert.Equal("t1", requested);

            // The items are added i1 then i2, yet the feed lists i2 first. x1 belongs to t2 and
            // stays out of t1's feed.
            var older = new TaskFeedItem { Id = "i1", TaskId = "t1" };
            all.Add(older);
            all.Add(new TaskFeedItem { Id = "i2", TaskId = "t1" });
            all.Add(new TaskFeedItem { Id = "x1", TaskId = "t2" });
            Assert.Equal(new[] { "i2", "i1" }, new[] { feed[0].Id, feed[1].Id });

            // After i1 is removed the collection holds i2 then x1, so all[0] is i2. Replacing it
            // with a new object of the same id puts that exact object into the feed.
            all.Remove(older);
            Assert.Equal("i2", Assert.Single(feed).Id);
            var edited = new TaskFeedItem { Id = "i2", TaskId = "t1" };
            all[0] = edited;
            Assert.Same(edited, Assert.Single(feed));

            // Once the feed exists, asking for items after i2 raises another load request for t1.
            feeds.getMoreFeedItems("t1", "i2");
            Assert.True(loader.Requests.TryTake(out requested, 5000));
            Assert.Equal("t1", requested);
        }
    }
}
