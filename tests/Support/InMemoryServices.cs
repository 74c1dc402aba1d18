/*
 * Provides in-memory versions of the database, signed-in user and server message queue that
 * EntityManager needs, and ManagerSetup wires them into a manager. The fakes only record calls:
 * saved entities by id, removed ids, commit counts and queued messages, so tests can inspect them
 * afterwards. ManagerSetup registers a collection for each entity type before anything is loaded.
 * Load then feeds Data/init.json through InitResponse.getEntities into the manager.
 */
using System;
using System.Collections.Generic;

using Models.Entities;
using Models.Entities.Manager;
using Models.Enums;
using Models.Interfaces;
using Newtonsoft.Json;
using Offline_Data;
using Offline_Data.Interfaces;
using Services.Network.Response;

namespace Tests.Support
{
    /// <summary>
    /// The storage, signed-in user and message queue that a program hands to the models library.
    /// </summary>
    public class InMemoryDatabase : IApplicationDatabaseManager
    {
        /// <summary>
        /// Saved is keyed by entity Id, so saving the same id again replaces the earlier entry.
        /// </summary>
        public Dictionary<string, Model> Saved = new Dictionary<string, Model>();
        public List<string> Removed = new List<string>();
        /// <summary>
        /// Commits counts Commit calls, while BeginTransaction only sets the flag.
        /// </summary>
        public int Commits;

        public bool IsInTransaction { get; private set; }

        public void BeginTransaction() { IsInTransaction = true; }

        public void Commit() { IsInTransaction = false; Commits++; }

        public void saveEntity(Model entity) { Saved[entity.Id] = entity; }

        /// <summary>
        /// Every removed id is kept in call order, including ids that were never saved.
        /// </summary>
        public void removeEntity(Model entity) { Saved.Remove(entity.Id); Removed.Add(entity.Id); }
    }

    public class SignedInUser : IUserDataService, IUserData
    {
        public SignedInUser(string id) { _id = id; }

        public string _id { get; private set; }

        /// <summary>
        /// User returns this same object, so the user service and the user data are one instance.
        /// </summary>
        public IUserData User { get { return this; } }
    }

    public class MessageQueue : IServerMessageEvents
    {
        /// <summary>
        /// Events are kept in arrival order as pairs of type and payload.
        /// </summary>
        public List<KeyValuePair<MessageType, object>> Events = new List<KeyValuePair<MessageType, object>>();

        public void addEvent(MessageType type, object data) { Events.Add(new KeyValuePair<MessageType, object>(type, data)); }
    }

    /// <summary>
    /// An entity manager joined as a program joins it, with every collection registered.
    /// </summary>
    public class ManagerSetup
    {
        public const string Me = "user-me";
        public InMemoryDatabase Database = new InMemoryDatabase();
        public MessageQueue Queue = new MessageQueue();
        public EntityManager Manager;

        public ManagerSetup()
        {
            // The user id Me is fixed, so any check against the current user compares against
            // user-me.
            Manager = new EntityManager(new EntityCreator(new SignedInUser(Me)), Database) { ServerMessageEvents = Queue };
            // AUTHENTICATED_USER and USER each get their own User collection instance.
            Manager.addCollection(EntityType.AUTHENTICATED_USER, new Models.Collections.User());
            Manager.addCollection(EntityType.USER, new Models.Collections.User());
            Manager.addCollection(EntityType.PROJECT, new Models.Collections.Project());
            Manager.addCollection(EntityType.GROUP, new Models.Collections.Group());
            Manager.addCollection(EntityType.TASK, new Models.Collections.Task());
            Manager.addCollection(EntityType.REMINDER, new Models.Collections.Reminder());
            Manager.addCollection(EntityType.NOTIFICATION, new Models.Collections.Notification());
            Manager.addCollection(EntityType.DEPENDENCY, new Models.Collections.Dependency());
            Manager.addCollection(EntityType.TASK_FEED_ITEM, new Models.Collections.TaskFeedItem());
        }

        /// <summary>
        /// Reads Data/init.json as the server's start-up response and loads it, as a program does.
        /// </summary>
        public InitResponse Load()
        {
            // The path is built from the base directory, so init.json must sit in a Data folder
            // next to the test binaries.
            string json = System.IO.File.ReadAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "init.json"));
            var init = JsonConvert.DeserializeObject<InitResponse>(json);
            // getEntities supplies the collections in a fixed order starting with
            // AUTHENTICATED_USER, as ResponseAndFailureTests checks.
            Manager.loadEntities(init.getEntities());
            return init;
        }

        /// <summary>
        /// Each shortcut returns the collection registered for that type, typed by the property.
        /// </summary>
        public Models.Collections.Task Tasks { get { return Manager.getCollection(EntityType.TASK); } }
        public Models.Collections.Group Groups { get { return Manager.getCollection(EntityType.GROUP); } }
        public Models.Collections.Project Projects { get { return Manager.getCollection(EntityType.PROJECT); } }
        public Models.Collections.Reminder Reminders { get { return Manager.getCollection(EntityType.REMINDER); } }
    }
}
