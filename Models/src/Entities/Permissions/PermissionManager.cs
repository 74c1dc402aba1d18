/*
 * Answers permission questions from each project's permission map. getPermission looks up a key
 * and, if it is absent, strips trailing path segments until a key matches, so a parent entry
 * covers its children. The value helpers turn lookup failures into NO or an empty reason. Task
 * permissions resolve the task's project: YES passes outright, CREATED_BY passes for the task's
 * creator, and ADDED_BY passes for the author of a given comment.
 */
using Models.Collections;
using Logging;
using Models.Interfaces;
using System;
using Models.Enums;
using Logging.Interfaces;

namespace Models.Entities.Permissions
{
	public class PermissionManager
	{
		private const string YES = "YES";
		private const string NO = "NO";
		private const string CREATED_BY = "CREATED_BY";
		private const string ADDED_BY = "ADDED_BY";
		private IEntityManager entityManager;

		private ILogger logger = new Logger (typeof(PermissionManager));

		public PermissionManager (IEntityManager entityManagerIn)
		{
			entityManager = entityManagerIn;
		}

		public Permission getPermission(string permission, string projectId)
		{
			string permissionKey = permission;
			Models.Collections.Project projects = entityManager.getCollection (EntityType.PROJECT);
			Project project = projects.get (projectId) as Project;
			// A missing project or permission map yields NO rather than an error.
			if(project == null) {
				return new Permission (NO);
			}
			else if (project.Permissions == null) {
				return new Permission (NO);
			}

			while (true)
			{
				if (project.Permissions.ContainsKey (permissionKey))
				{
					return project.Permissions [permissionKey];
				} 
				else
				{
					// Example: "task/comment/edit" is tried, then "task/comment", then "task". If
					// none of these match, the lookup throws.
					int lastSeparatorIndex = permissionKey.LastIndexOf ('/');
					if (lastSeparatorIndex == -1)
					{
						throw new MissingFieldException(String.Format("Could not get permission. permission={0}.",permission));
					}
					permissionKey = permissionKey.Substring (0, lastSeparatorIndex);
				}
			}

		}

		private string getPermissionValue(string permission, string projectId)
		{
			try
			{
				return getPermission (permission, projectId).Value;
			}
			catch (Exception e)
			{
				// Any failure, including having no matching key, is logged and treated as a
				// denial.
				logger.Warn (e.Message);
				return NO;
			}
		}

		public string getPermissionReason(string permission, string projectId)
		{
			try {
				return getPermission (permission, projectId).Reason;
			} catch(Exception e){
				logger.Warn (e.Message);
				return string.Empty;
			}
		}

		public bool hasPermission (string permission, string projectId)
		{
			return getPermissionValue (permission, projectId) == YES;
		}

		public bool hasTaskPermission(string permission, String taskId, String commentId=null) {

			Models.Collections.Task tasks = entityManager.getCollection (EntityType.TASK);
			Task task = tasks.get (taskId) as Task;

			if(task != null) { 
				// NO and any unrecognised value fall through to false.
				switch (getPermissionValue (permission, task.ProjectId)) {
				case YES:
					return true;
				case CREATED_BY:
					return task.CreatedBy == entityManager.getAuthenticatedUser ().Id;
				case ADDED_BY:
					return checkCommentPermission (task, commentId);
				}
			}


			// An unknown task is also denied.
			return false;
		}

		private bool checkCommentPermission(Task task, string commentId)
		{
			// ADDED_BY needs a comment id. Without one, or when the comment is not found on this
			// task, access is denied.
			if (commentId == null)
			{
				return false;
			}

			Comment comment = task.Comments.get (commentId);

			if (comment == null)
			{
				return false;
			}

			return comment.AddedBy == entityManager.getAuthenticatedUser ().Id;
		}
	}
}
