/*
 * Wraps the server's project, group and task endpoints. Every subclass shares the HandlerService,
 * whose createClient gives a fresh client per call with the current proxy and token. The GET
 * helper deserializes a success body and turns failures into null, and the POST helper reports
 * creation as a bool.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ValneTia.Models;
using ValneTia.Responses;

namespace Service_Connectors
{
    /// <summary>
    /// What the calls share: a GET that reads a response or gives null, and a POST of an entity
    /// that tells whether the server created it.
    /// </summary>
    public abstract class ServerCalls
    {
        protected readonly HandlerService service;

        internal ServerCalls(HandlerService serviceIn)
        {
            service = serviceIn;
        }

        protected async Task<T> fetch<T>(string path) where T : class
        {
            try
            {
                using (var client = service.createClient())
                using (var response = await client.GetAsync(path))
                {
                    // Any non-success status gives null rather than an error, so callers cannot
                    // tell one failure from another.
                    if (!response.IsSuccessStatusCode)
                    {
                        return null;
                    }
                    return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (HttpRequestException)
            {
                // A failure to reach the server also gives null.
                return null;
            }
        }

        protected async Task<bool> create(string path, object entity)
        {
            try
            {
                using (var client = service.createClient())
                using (var response = await client.PostAsync(path, HandlerService.json(entity)))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return false;
                    }
                    var created = JsonConvert.DeserializeObject<CreateResponse>(await response.Content.ReadAsStringAsync());
                    // Creation counts only when the body carries data with an id under _id or,
                    // failing that, id; a success reply without one gives false.
                    return created != null && created.data != null && (created.data._id ?? created.data.id) != null;
                }
            }
            catch (HttpRequestException)
            {
                return false;
            }
        }
    }

    public class Projects : ServerCalls
    {
        internal Projects(HandlerService serviceIn) : base(serviceIn) { }

        /// <summary>
        /// The user's projects and whether the user may create projects; null when the call fails.
        /// </summary>
        public Task<GetProjectsResponse> fetchProjects()
        {
            // Paths are relative to the server address, which HandlerService ends with a slash, so
            // this resolves under it instead of replacing its last segment.
            return fetch<GetProjectsResponse>("projects");
        }

        public Task<bool> createNewProject(Models.Entities.Project project)
        {
            return create("projects", project);
        }
    }

    public class Groups : ServerCalls
    {
        internal Groups(HandlerService serviceIn) : base(serviceIn) { }

        /// <summary>
        /// The project's groups; null when the call fails.
        /// </summary>
        public Task<GetGroupsResponse> fetchGroups(string projectId)
        {
            // The id is escaped so a slash or other reserved character in it stays within this one
            // path segment.
            return fetch<GetGroupsResponse>("projects/" + Uri.EscapeDataString(projectId) + "/groups");
        }

        public Task<bool> createNewGroup(Models.Entities.Group group)
        {
            // Groups are created at the top-level groups path, not under their project as
            // fetchGroups reads them.
            return create("groups", group);
        }
    }

    public class Tasks : ServerCalls
    {
        internal Tasks(HandlerService serviceIn) : base(serviceIn) { }

        public Task<bool> createTask(Models.Entities.Task task)
        {
            return create("tasks", task);
        }
    }
}
