/*
 * Keeps a per-task cache of feed items in step with the shared task feed collection. getFeedItems
 * creates a task's cache entry on first request and starts a background load through
 * FeedItemEvents, returning the list at once so that it fills in later. getMoreFeedItems may only
 * follow that first call. Changes to the shared collection are mirrored only into tasks already
 * cached: new items go to the front, and removed ones are matched by Id.
 */
using Models.Data;
using Models.Entities;
using Models.Entities.Manager;
using Models.Interfaces;
using ViewModels.Views.Windows;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Models.Enums;

namespace ViewModels.Views.Windows
{
	public class FeedItemManager 
	{
		/// <summary>
		/// Must be set before either fetch method runs, because the background task calls it.
		/// </summary>
		public IFeedItemEvents FeedItemEvents { get; set; }

		private IEntityManager entityManager;
		/// <summary>
		/// Keyed by task id; an entry exists once getFeedItems has been called for that task.
		/// </summary>
		private Dictionary<string,TaskFeedInformation> feedItems = new Dictionary<string, TaskFeedInformation>();
		
		public FeedItemManager (IEntityManager entityManager)
		{
			this.entityManager = entityManager;
			Models.Collections.TaskFeedItem taskFeedItem = entityManager.getCollection(EntityType.TASK_FEED_ITEM);
			taskFeedItem.CollectionChanged += feedItems_CollectionChanged;
		}

		/// <summary>
		/// Removals are handled before additions, so a replace event removes the old item by ID and
		/// then inserts the new one, even when both have the same ID.
		/// </summary>
		private void feedItems_CollectionChanged (object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null && e.OldItems.Count > 0)
			{
				foreach (TaskFeedItem item in e.OldItems)
				{
					removeFeedItem (item);
				}
			}

			if (e.NewItems != null && e.NewItems.Count > 0)
			{
				foreach (TaskFeedItem item in e.NewItems)
				{
					addFeedItem (item);
				}
			}
		}

		private void removeFeedItem(TaskFeedItem item)
		{
			// Items for tasks that were never requested are ignored.
			if (feedItems.ContainsKey (item.TaskId))
			{
				TaskFeedInformation feedInformation = feedItems [item.TaskId];
				var itemToRemove = feedInformation.FeedItems.FirstOrDefault (fi => fi.Id == item.Id);
				if (itemToRemove != null)
				{
					feedInformation.FeedItems.Remove (itemToRemove);
				}
			}
		}

		public void getMoreFeedItems (string taskId, string lastFeedItem)
		{
			if (feedItems.ContainsKey (taskId))
			{
				// The feed is looked up here, not on the background thread, so the dictionary is
				// only touched by the caller's thread.
				TaskFeedInformation feedInformation = feedItems [taskId];
				System.Threading.Tasks.Task.Run (() => {
					FeedItemEvents.getFeedItems (feedInformation, taskId);
				});
			}
			else
			{
				// Thrown for a task whose feed entry getFeedItems has not yet created.
				throw new System.InvalidOperationException("Trying to fetch more feed items before we have fetched any");
			}
		}

		public Models.Collections.TaskFeedItem getFeedItems(string taskId)
		{
			// Only the first call for a task starts a load; later calls return the same
			// collection.
			if (!feedItems.ContainsKey (taskId)) {
				TaskFeedInformation feedInformation = new TaskFeedInformation();
				feedItems.Add (taskId,feedInformation);
				System.Threading.Tasks.Task.Run (() => {
					FeedItemEvents.getFeedItems (feedInformation, taskId);
				});
			}
			// Returned before the load finishes, so it may still be empty.
			return feedItems [taskId].FeedItems;
		}

		public void addFeedItem(TaskFeedItem feedItem)
		{
			// Additions for tasks not yet cached are dropped, just like removals.
			if (feedItems.ContainsKey (feedItem.TaskId)) {
				TaskFeedInformation feedInformation = feedItems [feedItem.TaskId];
				// Inserting at index 0 puts the newest item first.
				feedInformation.FeedItems.Insert(0,feedItem);
			}
		}
	}
}
