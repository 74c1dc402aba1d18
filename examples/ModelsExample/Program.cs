/*
 * Runs the models library outside the add-in. It reads a start-up response from a JSON file and
 * registers one collection per entity type with an EntityManager backed by in-memory storage, then
 * loads the entities. It then creates a task in the first project, keeps that project's important
 * tasks and asks one permission. The three nested classes supply the manager's storage, its
 * signed-in user and its queue of messages for the server. The collections are added before
 * loadEntities and create are called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Models.Entities;
using Models.Entities.Manager;
using Models.Entities.Permissions;
using Models.Enums;
using Models.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Offline_Data;
using Offline_Data.Interfaces;
using Services.Network.Response;

namespace ModelsExample
{
    /// <summary>
    /// Does a caller's part: hands in storage, the signed-in user and a message queue, loads the
    /// start-up response it is given, creates a task, filters the tasks and asks a permission.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Keeps entities in a dictionary keyed by Id, so saving an Id already stored replaces that
        /// row. The transaction flag only records whether BeginTransaction was called after the
        /// last Commit, and nothing is ever rolled back.
        /// </summary>
        private class Storage : IApplicationDatabaseManager
        {
            public readonly Dictionary<string, Model> Rows = new Dictionary<string, Model>();
            public bool IsInTransaction { get; private set; }
            public void BeginTransaction() { IsInTransaction = true; }
            public void Commit() { IsInTransaction = false; }
            public void saveEntity(Model entity) { Rows[entity.Id] = entity; }
            public void removeEntity(Model entity) { Rows.Remove(entity.Id); }
        }

        private class SignedIn : IUserDataService, IUserData
        {
            public string _id { get; set; }
            /// <summary>
            /// Returns this same object, so the EntityCreator sees the _id that Main set.
            /// </summary>
            public IUserData User { get { return this; } }
        }

        private class Outbox : IServerMessageEvents
        {
            public void addEvent(MessageType type, object data)
            {
                // data must be a Model. Any other type fails the cast, and null throws when Id is
                // read.
                Console.WriteLine("queued for the server: {0} {1}", type, ((Model)data).Id);
            }
        }

        public static int Main(string[] args)
        {
            // With no argument, init.json is read from the program's own folder, not from the
            // working directory.
            string file = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "init.json");
            var init = JsonConvert.DeserializeObject<InitResponse>(System.IO.File.ReadAllText(file));
            // The file is parsed a second time to take the user's _id from the raw JSON. A missing
            // User object gives null, and indexing that null throws NullReferenceException.
            string userId = JObject.Parse(System.IO.File.ReadAllText(file))["User"]["_id"].ToString();

            var storage = new Storage();
            var manager = new EntityManager(new EntityCreator(new SignedIn { _id = userId }), storage) { ServerMessageEvents = new Outbox() };
            manager.addCollection(EntityType.AUTHENTICATED_USER, new Models.Collections.User());
            manager.addCollection(EntityType.USER, new Models.Collections.User());
            manager.addCollection(EntityType.PROJECT, new Models.Collections.Project());
            manager.addCollection(EntityType.GROUP, new Models.Collections.Group());
            manager.addCollection(EntityType.TASK, new Models.Collections.Task());
            manager.addCollection(EntityType.REMINDER, new Models.Collections.Reminder());

            manager.loadEntities(init.getEntities());
            Models.Collections.Task tasks = manager.getCollection(EntityType.TASK);
            Models.Collections.Project projects = manager.getCollection(EntityType.PROJECT);
            Console.WriteLine("signed in as {0}; loaded {1} projects and {2} tasks, {3} entities stored",
                manager.getAuthenticatedUser().Fullname, projects.Count, tasks.Count, storage.Rows.Count);

            // First throws InvalidOperationException if the response held no project.
            var project = projects.First();
            // The fields are passed as a name-to-value dictionary, importance as the text
            // "IMPORTANT", and the result is cast to Task.
            var created = (Task)manager.create(EntityType.TASK, new Dictionary<string, object>
            {
                { "name", "Reply to the customer" }, { "projectId", project.Id },
                { "importance", "IMPORTANT" },
            });
            Console.WriteLine("created task {0} \"{1}\" in {2}", created.Id, created.Name, project.Name);

            var filters = new Models.Collections.Filter();
            // Important is set on the filter kept for this project id, and apply is then called
            // with the same id over that project's tasks.
            filters.getFilter(project.Id).Important = true;
            var important = filters.apply(project.Id, tasks.filterByProject(project.Id));
            Console.WriteLine("important tasks in {0}: {1}", project.Name, string.Join(", ", important.Select(t => t.Name)));

            var permissions = new PermissionManager(manager);
            Console.WriteLine("may edit tasks in {0}: {1}", project.Name, permissions.hasPermission("task/edit", project.Id) ? "yes" : "no");
            // Always 0 here, because failures in the steps above surface as exceptions rather than
            // exit codes.
            return 0;
        }
    }
}
