/*
 * Keeps one in-memory collection per entity type, mirrors entities to the offline database, and
 * queues create and update messages for the server. Collections are registered with addCollection.
 * Entities then arrive through loadEntities or create and pass through addEntityLocally, which
 * adds them, saves them and attaches change handlers to projects, tasks and groups. Those handlers
 * prune local data when memberships, assignments or permission groups change, and every prune ends
 * in remove, which drops the entity from its collection and from the database. The collections
 * dictionary and the authenticated user are shared by all of this. Several handlers read the
 * user's Id, so that user must be loaded before project, task or member events fire.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Models.Enums;
using Models.Collections;
using Models.Entities;
using Models.Interfaces;
using Offline_Data;
using Offline_Data.Interfaces;
using Models.Entities.Messages;
using Models.Entities.Patches;
using System.Collections.Specialized;
using Utilities;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight;

namespace Models.Entities.Manager
{
    /// <summary>
    /// Raises PropertyChanged with an entity type's name when its collection is registered, and
    /// with "UnreadNotifications" or "AuthenticatedUser" when those values change.
    /// </summary>
    public class EntityManager : IEntityManager, INotifyPropertyChanged
    {
        /// <summary>
        /// The values are dynamic, so calls such as get, Add, Remove, Clear and the filterBy
        /// methods are bound at run time. There is at most one collection per type, because
        /// addCollection ignores a second registration.
        /// </summary>
        public Dictionary<EntityType, dynamic> collections;
        /// <summary>
        /// Applies the patch list carried in an update message's data onto an entity.
        /// </summary>
        private IPatcher patcher = new Patcher();
        EntityCreator entityCreator;
        private IApplicationDatabaseManager databaseManager;

        /// <summary>
        /// An event with explicit add and remove accessors cannot be invoked by name, so
        /// OnPropertyChanged invokes this backing delegate instead.
        /// </summary>
        private event PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        public EntityManager(EntityCreator entityCreatorIn, IApplicationDatabaseManager databaseIn)
        {
            this.collections = new Dictionary<EntityType, dynamic>();
            this.entityCreator = entityCreatorIn;
            this.databaseManager = databaseIn;
        }

        /// <summary>
        /// Returns null when no collection is registered for the type; otherwise it returns
        /// whatever that collection's get gives for the id.
        /// </summary>
        public Model get(EntityType type, string id)
        {
            if (this.collections.ContainsKey(type) == true)
            {
                return this.collections[type].get(id);
            }
            return null;
        }

        /// <summary>
        /// Pairs are loaded in list order, and each pair gets its own transaction through the
        /// private overload.
        /// </summary>
        public void loadEntities(List<KeyValuePair<EntityType, dynamic>> data, bool saveOffline = true)
        {
            foreach(KeyValuePair<EntityType, dynamic> entityPair in data)
            {
                this.loadEntities(entityPair.Key, entityPair.Value, saveOffline);
            }
        }

        /// <summary>
        /// Loads one entity type inside a single database transaction. It does nothing when a
        /// transaction is already open, so the caller must not wrap this in its own transaction.
        /// The transaction is committed even when an entity fails, so later loads still run.
        /// </summary>
        private void loadEntities(EntityType type, dynamic data, bool saveOffline)
        {
            if (this.databaseManager.IsInTransaction == false)
            {
                databaseManager.BeginTransaction();
                try
                {
                    // Enumerable data is added element by element; any other value is treated as
                    // one entity.
                    if (data is System.Collections.IEnumerable)
                    {
                        foreach (var element in data)
                        {
                            this.addEntityLocally(type, element, saveOffline);
                        }
                    }
                    else
                    {
                        // Only a single, non-enumerable AUTHENTICATED_USER value becomes the
                        // current user, which is saved and announced before it is also added to
                        // its collection. A user that arrives inside a list is added but not made
                        // current.
                        if(type == Enums.EntityType.AUTHENTICATED_USER)
                        {
                            setAuthenticatedUser(data as AuthenticatedUser, true);
                        }
                        this.addEntityLocally(type, data, saveOffline);
                    }
                }
                finally
                {
                    databaseManager.Commit();
                }
            }
        }

        

        /// <summary>
        /// Outgoing server queue. create and update call addEvent on it whenever sendToServer is
        /// true, so it must be assigned before those calls.
        /// </summary>
        public IServerMessageEvents ServerMessageEvents
        {
            get;
            set;
        }

        /// <summary>
        /// Builds an entity without saving it or attaching handlers. With addToCollection it is
        /// added only when its id is not already present, and the newly built object is returned in
        /// either case. Returns null when the type has no collection.
        /// </summary>
        public Model createInMemory(EntityType type, dynamic attributes, bool addToCollection = false)
        {
            bool containsEntity = this.collections.ContainsKey(type);

            if (containsEntity == true)
            {
                dynamic entity = this.entityCreator.buildEntity(type, attributes);

                if (addToCollection)
                {
                    if (this.collections[type].get(entity.Id) == null)
                    {
                        this.collections[type].Add(entity);
                    }
                }

                return entity;
            }

            return null;
        }

        /// <summary>
        /// Unlike createInMemory, this goes through addEntityLocally, so the entity is saved
        /// offline and gets its handlers before being queued as CREATE_ENTITY.
        /// </summary>
        public Model create(EntityType type, dynamic attributes, bool sendToServer = true)
        {
            bool containsEntity = this.collections.ContainsKey(type);

            if (containsEntity == true)
            {
                dynamic entity = this.entityCreator.buildEntity(type, attributes);
                this.addEntityLocally(type, entity);
                if(sendToServer)
                {
                    this.ServerMessageEvents.addEvent(MessageType.CREATE_ENTITY, entity);
                }
                return entity; 
            }
            return null;
        }

        /// <summary>
        /// The type must already be registered, because the dictionary indexer throws for a missing
        /// key. When the id is already present the entity is not re-added, but saving and handler
        /// wiring still happen.
        /// </summary>
        private void addEntityLocally(EntityType type, dynamic entity, bool saveOffline = true)
        {
            if (this.collections[type].get(entity.Id) == null)
            {
                this.collections[type].Add(entity);
            }

            if(saveOffline)
            {
                this.saveEntity(entity);
            }

            this.addExtraModelListeners(type, entity);
        }

        /// <summary>
        /// Projects get member handlers, tasks get assignment and property handlers, and groups get
        /// a property handler; other types get none.
        /// </summary>
        private void addExtraModelListeners(EntityType type, object entity)
        {
            if(type == EntityType.PROJECT)
            {
                var project = entity as Project;

                // The lambda captures the project, so the handler knows which project's member
                // list changed.
                project.Members.CollectionChanged += (memberChangeSender, changeEvent) =>
                {
                    this.projectMembersChanged(project, changeEvent);
                }; 

                project.Members.PropertyChanged += (memberChangeSender, changeEvent) =>
                {
                    if(changeEvent.PropertyName.Equals("PermissionGroup", StringComparison.InvariantCultureIgnoreCase))
                    {
                        var projectMember = memberChangeSender as ProjectMember;
                        // The previous permission group is read from the member's stored previous
                        // value. It is parsed case-insensitively from its text, and NONE is kept
                        // when there is no previous value.
                        var previousPermissionGroup = projectMember.previous("PermissionGroup");
                        PermissionGroup previousPermissionGroupEnumValue = PermissionGroup.NONE;
                        if(previousPermissionGroup != null)
                        {
                            Enum.TryParse(previousPermissionGroup.ToString(), true, out previousPermissionGroupEnumValue);
                        }
                        this.processProjectMemberPermissionGroupChanged(project, projectMember, projectMember.PermissionGroup, previousPermissionGroupEnumValue);
                    } else if(changeEvent.PropertyName.Equals("LockedReason", StringComparison.InvariantCultureIgnoreCase))
                    {
                        var projectMember = memberChangeSender as ProjectMember;
                        if (projectMember.UserId != this.getAuthenticatedUser().Id)
                        {
                            return;
                        }
                    }
                };
            } else if(type == EntityType.TASK)
            {
                var task = entity as Models.Entities.Task;

                // Only removals are acted on; each removed assignment is checked on its own.
                task.Assigned.CollectionChanged += (sender, e) =>
                {
                    if (e.OldItems != null && e.OldItems.Count > 0)
                    {
                        foreach (Assignment assigned in e.OldItems)
                        {
                            this.processAssignmentRemoved(task, assigned);
                        }
                    }
                };

                task.PropertyChanged += Task_PropertyChanged; 
                
            } else if(type == EntityType.GROUP)
            {
                var group = entity as Group;
                group.PropertyChanged += Group_PropertyChanged;
            }
        }

        /// <summary>
        /// A ParentId change re-runs pruning for the group's project. Archiving a group removes the
        /// group, its tasks and those tasks' reminders.
        /// </summary>
        private void Group_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var group = sender as Group;

            if (e.PropertyName == "ParentId")
            {
                this.maybeRemoveUnassignedEntities(group.ProjectId);
            }

            if (e.PropertyName == "Archived" && group.Archived)
            {
                this.removeGroupAndRelatedEntitiesFromDatabase(group);
            }
        }

        private void removeGroupAndRelatedEntitiesFromDatabase(Group group)
        {
            var collection = this.getCollection(EntityType.TASK) as Models.Collections.Task;
            var reminderCollection = this.getCollection(EntityType.REMINDER) as Models.Collections.Reminder;
            // The task ids are captured before the tasks are removed, since filtering by group
            // afterwards would no longer find them and their reminders would be missed.
            var allTaskIdsInGroup = collection.filterByGroup(group.Id).Select(t => t.Id).ToList();
            foreach (var task in collection.filterByGroup(group.Id))
            {
                this.remove(EntityType.TASK, task);
            }

            Models.Collections.Reminder tasksReminders;

            foreach (var taskId in allTaskIdsInGroup)
            {
                tasksReminders = reminderCollection.filterByTask(taskId);
                foreach(var reminder in tasksReminders)
                {
                    this.remove(EntityType.REMINDER, reminder);
                }
            }

            // The group itself is removed last, after its tasks and reminders.
            this.remove(EntityType.GROUP, group);

        }

        /// <summary>
        /// A GroupId change re-runs pruning for the task's project. A ProjectId change strips
        /// assignees and followers who are not members of the new project.
        /// </summary>
        private void Task_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var task = sender as Task;
            if (e.PropertyName == "GroupId")
            {
                this.maybeRemoveUnassignedEntities(task.ProjectId);
            }

            if (e.PropertyName == "ProjectId")
            {
                this.removeUsersNotInNewProjectFromTask(task);
            }
        }

        /// <summary>
        /// For example, if the new project's members are users A and B and a task is assigned to A
        /// and C and followed by C, then C's assignment and follow are removed and the task is
        /// saved. Each assignment removed here also fires processAssignmentRemoved through the
        /// task's Assigned handler.
        /// </summary>
        private void removeUsersNotInNewProjectFromTask(Task task)
        {
            var collection = this.getCollection(EntityType.PROJECT) as Models.Collections.Project;
            var project = (collection.get(task.ProjectId)) as Project;
            var projectMemberUserIds = project.Members.Select(m => m.UserId).ToList();
            // The lists are materialised with ToList before removing, so Assigned and Followers
            // are not modified while they are being enumerated.
            var assignedToBeRemoved = task.Assigned.Where(a => projectMemberUserIds.Contains(a.UserId) == false).ToList();
            foreach(var assigned in assignedToBeRemoved)
            {
                task.Assigned.Remove(assigned);
            }

            var followersToBeRemoved = task.Followers.Where(f => projectMemberUserIds.Contains(f.UserId) == false).ToList();
            foreach(var follower in followersToBeRemoved)
            {
                task.Followers.Remove(follower);
            }

            this.saveEntity(task);

        }

        /// <summary>
        /// Pruning runs only when there is a current user, the project is in the collection, that
        /// user is a member of it, and their permission group is ASSIGNED_TASKS.
        /// </summary>
        private void maybeRemoveUnassignedEntities(string projectId)
        {
            if (this.getAuthenticatedUser() == null)
            {
                return;
            }

            var collection = this.getCollection(EntityType.PROJECT) as Models.Collections.Project;
            var project = (collection.get(projectId)) as Project;

            if(project == null)
            {
                return;
            }

            var projectMember = project.Members.FirstOrDefault(pm => pm.UserId == this.getAuthenticatedUser().Id);
            if (projectMember == null)
            {
                return;
            }

            if (projectMember.PermissionGroup != PermissionGroup.ASSIGNED_TASKS)
            {
                return;
            }

            this.removeUnassignedTasksAndGroupsWithNoAssignedTasks(project);
        }

        /// <summary>
        /// Runs once for each removed assignment. It acts only when the assignment was the current
        /// user's and that user is limited to ASSIGNED_TASKS in the task's project. A project
        /// missing from the collection leads to the early return through the null-conditional.
        /// </summary>
        private void processAssignmentRemoved(Task task, Assignment assignment)
        {
            if(assignment.UserId != this.getAuthenticatedUser().Id)
            {
                return;
            }

            var collection = this.getCollection(EntityType.PROJECT) as Models.Collections.Project; 
            var project = (collection.get(task.ProjectId)) as Project;
            var projectMember = project?.Members.FirstOrDefault(pm => pm.UserId == this.getAuthenticatedUser().Id);
            if (projectMember == null || projectMember.PermissionGroup != PermissionGroup.ASSIGNED_TASKS)
            {
                return;
            }

            this.removeUnassignedTasksAndGroupsWithNoAssignedTasks(project);
        }

        /// <summary>
        /// Used when the authenticated user may only see assigned tasks. It drops that user's
        /// unassigned tasks in the project and the groups of those tasks that hold none of theirs.
        /// </summary>
        private void removeUnassignedTasksAndGroupsWithNoAssignedTasks(Project project)
        {
            Models.Collections.Task taskCollection = this.getCollection(EntityType.TASK);
            var projectTasks = taskCollection.filterByProject(project.Id);
            var tasks = projectTasks.filterByNotAssigned(this.authenticatedUser.Id);
            Models.Collections.Group groupCollection = this.getCollection(EntityType.GROUP);
            // The groups are resolved from the task lists before anything is removed, because the
            // group ids come from those tasks; a group that still holds an assigned task stays.
            var assignedGroupIds = projectTasks.filterByAssigned(this.authenticatedUser.Id).getGroupIds();
            // For example, if the unassigned tasks sit in groups g1 and g2 and one assigned task
            // sits in g2, only g1 is removed.
            var groups = groupCollection.filterByGroupIds(tasks.getGroupIds().Except(assignedGroupIds).ToList());

            // Groups are removed before tasks, and tasks go through remove directly rather than
            // removeTask.
            foreach (var group in groups)
            {
                this.remove(EntityType.GROUP, group);
            }
            foreach (var task in tasks)
            {
                this.remove(EntityType.TASK, task);
            }

        }

        /// <summary>
        /// When a member moves to ASSIGNED_TASKS, they stop following project tasks that are not
        /// assigned to them, and each changed task is saved. If that member is the current user,
        /// their unassigned tasks and emptied groups are then removed as well.
        /// </summary>
        private void processProjectMemberPermissionGroupChanged(Project project, ProjectMember projectMember, PermissionGroup newPermissionGroup, PermissionGroup oldPermissionGroup = PermissionGroup.NONE)
        {
            Models.Collections.Task taskCollection = this.getCollection(EntityType.TASK);
            if (newPermissionGroup == PermissionGroup.ASSIGNED_TASKS)
            {
                var projectTasksWithFollower = taskCollection.filterByProject(project.Id).filterByFollower(projectMember.UserId);
                var nonAssignedTasks = projectTasksWithFollower.filterByNotAssigned(projectMember.UserId);
                foreach (var task in nonAssignedTasks)
                {
                    // The filters above already ensure this member follows the task, so a matching
                    // follower entry is expected.
                    var taskFollowerToDelete = task.Followers.FirstOrDefault(f => f.UserId == projectMember.UserId);
                    task.Followers.Remove(taskFollowerToDelete);
                    this.saveEntity(task);
                }
            }

            if (projectMember.UserId.Equals(this.authenticatedUser.Id))
            {

                if (newPermissionGroup == PermissionGroup.ASSIGNED_TASKS)
                {
                    this.removeUnassignedTasksAndGroupsWithNoAssignedTasks(project);
                }
            }
        }

        /// <summary>
        /// A second registration for the same type is ignored and raises no event. The event name
        /// is the enum member name, for example "TASK".
        /// </summary>
        public void addCollection(EntityType entityType, dynamic collection)
        {
            bool exists = this.collections.ContainsKey(entityType);
            if (exists == false)
            {
                this.collections.Add(entityType, collection);

                this.OnPropertyChanged(entityType.ToString());
            }
        }

        /// <summary>
        /// Returns null for an unregistered type. Callers in this class cast the result or call
        /// filter methods on it directly.
        /// </summary>
        public dynamic getCollection(EntityType type)
        {
            bool exists = this.collections.ContainsKey(type);

            if (exists == true)
            {
                return this.collections[type];
            }
            return null;
        }

        /// <summary>
        /// The delegate is copied to a local first, so unsubscribing between the null check and the
        /// call cannot leave a null to invoke.
        /// </summary>
        public void OnPropertyChanged(string value)
        {
            PropertyChangedEventHandler handler = this._propertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(value));
            }
        }

        /// <summary>
        /// Patches are read from the message's dynamic data. The entity is saved after patching,
        /// and the whole message, not the entity, is queued as UPDATE_ENTITY.
        /// </summary>
        public void update(Model entity, ClientMessage message, bool sendToServer = true)
        {
            this.patcher.applyPatches(entity, ((dynamic)message.Data).patches);
            this.saveEntity(entity);

            if (sendToServer)
            {
                this.ServerMessageEvents.addEvent(MessageType.UPDATE_ENTITY, message);
            }
        }

        public void saveEntity(Model entity)
        {
            this.databaseManager.saveEntity(entity);
        }
        
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public int UnreadNotifications
        {
            get { return unreadNotifications;  }
            set
            {
                unreadNotifications = value;
                OnPropertyChanged("UnreadNotifications");
            }
        }

        private int unreadNotifications = 0;

        private AuthenticatedUser authenticatedUser;

        /// <summary>
        /// Passing null clears the current user without touching the database.
        /// </summary>
        private void setAuthenticatedUser(AuthenticatedUser currentUser, bool notify = true)
        {
            this.authenticatedUser = currentUser;
            if(currentUser != null)
            {
                this.databaseManager.saveEntity(currentUser);
            }
            if(notify)
            {
                this.OnPropertyChanged("AuthenticatedUser");
            }
        }

        public AuthenticatedUser getAuthenticatedUser()
        {
            return this.authenticatedUser;
        }

        /// <summary>
        /// The collection entry is removed only if present, but the database removal runs
        /// regardless. An unregistered type makes the dictionary indexer throw.
        /// </summary>
        public void remove(EntityType entityType, Model entity)
        {
            if (this.collections[entityType].get(entity.Id) != null)
            {
                this.collections[entityType].Remove((dynamic)entity);
            }

            this.databaseManager.removeEntity(entity);

        }


        /// <summary>
        /// Only removed members matter here. When the authenticated user leaves, the whole project
        /// is cleared locally. For anyone else, only their follower and assignment entries on the
        /// project's tasks are stripped.
        /// </summary>
        private void projectMembersChanged(Project project, System.Collections.Specialized.NotifyCollectionChangedEventArgs changeEvent)
        {
            // Additions do nothing, and so does a reset, because it carries no OldItems.
            if (changeEvent.OldItems != null && changeEvent.OldItems.Count > 0)
            {
                foreach (ProjectMember member in changeEvent.OldItems)
                {
                    if (member.UserId.Equals(this.getAuthenticatedUser().Id))
                    {
                        this.clearProjectFromDatabase(project);
                    }
                    else
                    {
                        this.removeMemberFromProject(project, member);
                    }
                }
            }
        }

        private void removeMemberFromProject(Project project, ProjectMember member)
        {
            // This collection is already narrowed to the project's tasks, so both filters below
            // stay within the project.
            Models.Collections.Task collection = this.getCollection(EntityType.TASK).filterByProject(project.Id);
            var tasksWithFollower = collection.filterByFollower(member.UserId);
            foreach (var task in tasksWithFollower)
            {
                var followerToDelete = task.Followers.FirstOrDefault(f => f.UserId == member.UserId);
                task.Followers.Remove(followerToDelete);
            }

            var userIds = new List<string>();
            userIds.Add(member.UserId);
            // filterByAssigned takes a list of user ids, so the single id is wrapped in one.
            var tasksWithAssigned = collection.filterByAssigned(userIds);

            foreach (var task in tasksWithAssigned)
            {
                // ToList takes a snapshot before removing. Each removal still fires
                // processAssignmentRemoved, which returns early because this member is not the
                // current user.
                foreach (var assignment in task.Assigned.Where(a => a.UserId == member.UserId).ToList())
                    task.Assigned.Remove(assignment);
            }

            // Tasks that were both followed and assigned are saved from the union of the two
            // lists.
            var tasksToSave = tasksWithAssigned.Union(tasksWithFollower);
            foreach (var task in tasksToSave)
            {
                this.saveEntity(task);
            }
        }

        /// <summary>
        /// The project is removed first, then its tasks together with their reminders through
        /// removeTask, and finally its groups.
        /// </summary>
        private void clearProjectFromDatabase(Project project)
        {
            this.remove(EntityType.PROJECT, project);
            Models.Collections.Task taskCollection = this.getCollection(EntityType.TASK);
            foreach (var task in taskCollection.filterByProject(project.Id))
            {
                this.removeTask(task);
            }
            Models.Collections.Group groupCollection = this.getCollection(EntityType.GROUP);
            foreach (var group in groupCollection.filterByProject(project.Id))
            {
                this.remove(EntityType.GROUP, group);
            }
        }

        /// <summary>
        /// Removes the task, then every reminder that the reminder collection's filterByTask
        /// returns for the task's id.
        /// </summary>
        private void removeTask(Task task)
        {
            this.remove(EntityType.TASK, task);
            Models.Collections.Reminder collection = this.getCollection(EntityType.REMINDER);
            foreach (var reminder in collection.filterByTask(task.Id))
            {
                this.remove(EntityType.REMINDER, reminder);
            }
        }

        /// <summary>
        /// Walks up the ParentId chain to the topmost group still in the collection and returns its
        /// Style. For example, if C has parent B and B has parent A with no ParentId, asking for C
        /// returns A's style. A null group gets STYLE_10.
        /// </summary>
        public GroupStyle getStyleForGroup(Group group)
        {
            if(group == null)
            {
                return GroupStyle.STYLE_10;
            }

            Models.Collections.Group collection = this.getCollection(EntityType.GROUP) as Models.Collections.Group;
            var id = group.Id;
            // The loop stops at a group whose parent is unset or not in the collection.
            while (collection.get(id) != null)
            {
                string parentId = null;
                if(collection.get(id) is Group)
                {
                    parentId = (collection.get(id) as Group).ParentId;
                }
                if(parentId == null || collection.get(parentId) == null)
                {
                    break;
                }
                id = parentId;
            }
            // A group that is not in the collection gives its own style.
            var parentGroup = (collection.get(id) as Group) ?? group;
            return parentGroup.Style;
        }

        /// <summary>
        /// Empties every registered collection but keeps the type keys, then clears the current
        /// user and raises "AuthenticatedUser". Nothing is removed from the database here.
        /// </summary>
        public void cleanup()
        {
            foreach (var collection in this.collections)
            {
                var collectionObject = collection.Value;
                collectionObject.Clear();
            }
            this.setAuthenticatedUser(null, true);
        }
    }
}
