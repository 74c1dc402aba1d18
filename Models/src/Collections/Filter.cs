/*
 * Stores one filter setting per project and uses it to narrow a task collection.
 */
using Models.Entities;
using Models.Enums;
using System.Linq;

namespace Models.Collections
{
    public class Filter : Collection<Data.Filter>
    {
        public override Model get(string id)
        {
            throw new System.NotSupportedException();
        }

        public Task apply(string projectId, Task tasks)
        {
            // Copying first means the result is never the caller's own collection, even when no
            // criterion is set.
            Task filteredTask = new Task(tasks.ToList());

            // A project without a filter gets a new empty one added here, so apply can change this
            // collection.
            var filter = getFilter(projectId);

            if (filter.Important == true)
            {
                filteredTask = filteredTask.filterByImportant();
            }

            // Only these three status values narrow the tasks; any other status leaves them
            // unfiltered by status.
            if (filter.Status == TaskStatus.NOT_STARTED)
            {
                filteredTask = filteredTask.filterByStatus(TaskStatus.NOT_STARTED);
            }

            if (filter.Status == TaskStatus.IN_PROGRESS)
            {
                filteredTask = filteredTask.filterByStatus(TaskStatus.IN_PROGRESS);
            }

            if (filter.Status == TaskStatus.ON_HOLD)
            {
                filteredTask = filteredTask.filterByStatus(TaskStatus.ON_HOLD);
            }

            if (filter.Attachments == true)
            {
                filteredTask = filteredTask.filterByHasAttachment();
            }

            if (filter.Tags.Count > 0)
            {
                // Each tag narrows the previous result, so a task must pass the tag filter for
                // every selected tag.
                foreach (var tag in filter.Tags)
                {
                    filteredTask = filteredTask.filterByTag(tag);
                }
            }

            if (filter.Assigned.Count > 0)
            {
                // All selected assignee ids go to filterByAssigned together in one call.
                filteredTask = filteredTask.filterByAssigned(filter.Assigned.Select(f => f.Id).ToList());
            }

            if (filter.Words.Count > 0)
            {
                foreach (var word in filter.Words)
                {
                    // As with tags, every search word narrows again, so a task must match each
                    // word.
                    filteredTask = filteredTask.filterBySearchTerm(word);
                }
            }

            if (filter.Projects.Count > 0)
            {
                // A task in any one of the selected projects remains.
                filteredTask = new Task(filteredTask.Where(t => filter.Projects.Any(p => p.Id == t.ProjectId)).ToList());
            }

            if (filter.Effort.Count > 0)
            {
                filteredTask = filteredTask.filterByEfforts(filter.Effort.ToList());
            }

            return filteredTask;
        }

        /// <summary>
        /// Returns the first filter whose ProjectId matches. When there is none, it creates one and
        /// adds it, so later calls for that project get the same instance.
        /// </summary>
        public Data.Filter getFilter(string projectId)
        {
            var filter = this.FirstOrDefault(f => f.ProjectId == projectId);

            if(filter == null)
            {
                filter = new Data.Filter() { ProjectId = projectId };
                this.Add(filter);
            }

            return filter;
        }
    }
}
