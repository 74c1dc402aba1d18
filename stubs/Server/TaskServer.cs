// Stand-in for the ValneTia task server, which cannot be had here. It keeps users, projects,
// groups, tasks and uploaded files in memory and does what each call asks, on 127.0.0.1 only.
// It also answers the web app's pages that the add-in opens, with plain pages made from its data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ValneTiaServer
{
    /// <summary>
    /// What the server holds. Entities are kept in the JSON form the client sends them in.
    /// </summary>
    public class ServerData
    {
        public List<JObject> Users = new List<JObject>();
        public List<JObject> Projects = new List<JObject>();
        public List<JObject> Groups = new List<JObject>();
        public List<JObject> Tasks = new List<JObject>();
        public Dictionary<string, byte[]> FileContents = new Dictionary<string, byte[]>();
        public Dictionary<string, JObject> Files = new Dictionary<string, JObject>();
        public Dictionary<string, JObject> Tokens = new Dictionary<string, JObject>();

        /// <summary>
        /// Reads users, projects and groups from a data file such as data.json.
        /// </summary>
        public static ServerData Load(string path)
        {
            var file = JObject.Parse(System.IO.File.ReadAllText(path));
            var data = new ServerData();
            foreach (var key in new[] { "users", "projects", "groups" })
            {
                var list = key == "users" ? data.Users : key == "projects" ? data.Projects : data.Groups;
                list.AddRange((file[key] ?? new JArray()).Cast<JObject>());
            }
            return data;
        }

        public void AddUser(string email, string password, bool canCreateProjects)
        {
            Users.Add(new JObject { ["email"] = email, ["password"] = password, ["canCreateProjects"] = canCreateProjects });
        }

        public JObject Find(List<JObject> list, string id)
        {
            return id == null ? null : list.FirstOrDefault(e => (string)e["_id"] == id);
        }
    }

    /// <summary>
    /// The server: one listener thread, each call answered under one lock.
    /// </summary>
    public class TaskServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private Thread loop;

        public TaskServer(ServerData data, int port)
        {
            Data = data;
            Address = string.Format("http://127.0.0.1:{0}/", port);
            listener.Prefixes.Add(Address);
        }

        public ServerData Data { get; private set; }
        public string Address { get; private set; }

        public void Start()
        {
            listener.Start();
            loop = new Thread(serve) { IsBackground = true };
            loop.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => answer(context));
            }
        }

        private class Reply : Exception
        {
            public readonly int Status;
            public readonly object Body;
            public readonly string ContentType;

            public Reply(int status, object body, string contentType = null) { Status = status; Body = body; ContentType = contentType; }
        }

        private static Reply error(int status, string code)
        {
            return new Reply(status, new { errors = new[] { code } });
        }

        private void answer(HttpListenerContext context)
        {
            Reply reply;
            try
            {
                byte[] body;
                using (var buffer = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(buffer);
                    body = buffer.ToArray();
                }
                lock (Data)
                {
                    reply = route(context.Request, body);
                }
            }
            catch (Reply r)
            {
                reply = r;
            }
            catch (JsonException)
            {
                reply = error(400, "INVALID_JSON");
            }
            catch (Exception)
            {
                reply = error(500, "SERVER_ERROR");
            }
            var response = context.Response;
            response.StatusCode = reply.Status;
            byte[] bytes = reply.Body as byte[];
            if (bytes == null)
            {
                response.ContentType = "application/json";
                bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply.Body));
            }
            else if (reply.ContentType != null)
            {
                response.ContentType = reply.ContentType;
            }
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private Reply route(HttpListenerRequest request, byte[] body)
        {
            string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
            string call = request.HttpMethod + " " + path[0];

            if (call == "POST auth")
            {
                return signIn(JObject.Parse(Encoding.UTF8.GetString(body)));
            }
            // The web app's pages are opened in a browser, which has no token.
            if (request.HttpMethod == "GET" && (path[0] == "jump" || path[0] == "projects" && (path.Length == 2 || path.Length == 4 && path[2] == "task")))
            {
                return page(path);
            }
            JObject user = signedInUser(request);
            switch (call)
            {
                case "GET projects":
                    if (path.Length == 3 && path[2] == "groups")
                    {
                        return listGroups(path[1]);
                    }
                    return new Reply(200, new { projects = Data.Projects, canCreateProject = (bool)user["canCreateProjects"] });
                case "POST projects":
                    return createProject(user, JObject.Parse(Encoding.UTF8.GetString(body)));
                case "POST groups":
                    return createGroup(JObject.Parse(Encoding.UTF8.GetString(body)));
                case "POST tasks":
                    return createTask(JObject.Parse(Encoding.UTF8.GetString(body)));
                case "POST files":
                    return storeFile(user, request.QueryString["filename"], body);
                case "GET files":
                    if (path.Length == 2 && Data.FileContents.ContainsKey(path[1]))
                    {
                        return new Reply(200, Data.FileContents[path[1]]);
                    }
                    break;
            }
            throw error(404, "NOT_FOUND");
        }

        /// <summary>
        /// A plain page for jump/{name}, projects/{projectId} or projects/{projectId}/task/{taskId}.
        /// </summary>
        private Reply page(string[] path)
        {
            var html = new StringBuilder();
            if (path[0] == "jump")
            {
                html.AppendFormat("<h1>{0}</h1><p>Stands for the web app's page {0}.</p>", WebUtility.HtmlEncode(path.Length > 1 ? path[1] : ""));
            }
            else
            {
                JObject project = Data.Find(Data.Projects, path[1]);
                if (project == null)
                {
                    throw error(404, "PROJECT_NOT_FOUND");
                }
                if (path.Length == 2)
                {
                    html.AppendFormat("<h1>{0}</h1><ul>", WebUtility.HtmlEncode((string)project["name"]));
                    foreach (var task in Data.Tasks.Where(t => (string)t["projectId"] == path[1]))
                    {
                        html.AppendFormat("<li>{0}</li>", WebUtility.HtmlEncode((string)task["name"]));
                    }
                }
                else
                {
                    JObject task = Data.Find(Data.Tasks, path[3]);
                    if (task == null || (string)task["projectId"] != path[1])
                    {
                        throw error(404, "TASK_NOT_FOUND");
                    }
                    html.AppendFormat("<h1>{0}</h1><pre>{1}</pre><ul>", WebUtility.HtmlEncode((string)task["name"]), WebUtility.HtmlEncode((string)task["notes"]));
                    foreach (var attachment in (task["attachments"] as JArray) ?? new JArray())
                    {
                        JObject file = Data.Files[(string)attachment["_id"]];
                        html.AppendFormat("<li><a href=\"{0}\">{1}</a></li>", WebUtility.HtmlEncode((string)file["url"]), WebUtility.HtmlEncode((string)file["filename"]));
                    }
                }
                html.Append("</ul>");
            }
            return new Reply(200, Encoding.UTF8.GetBytes("<!DOCTYPE html><html><body>" + html + "</body></html>"), "text/html; charset=utf-8");
        }

        private Reply signIn(JObject credentials)
        {
            var user = Data.Users.FirstOrDefault(u => (string)u["email"] == (string)credentials["email"]);
            if (user == null || (string)user["password"] != (string)credentials["password"])
            {
                throw error(401, "AUTHENTICATION_FAILED");
            }
            string token = Guid.NewGuid().ToString("N");
            Data.Tokens[token] = user;
            return new Reply(200, new { Access_token = token, created = DateTime.UtcNow, expires_in = "3600" });
        }

        private JObject signedInUser(HttpListenerRequest request)
        {
            string header = request.Headers["Authorization"] ?? "";
            string token = header.StartsWith("Bearer ") ? header.Substring(7) : null;
            if (token == null || !Data.Tokens.ContainsKey(token))
            {
                throw error(401, "NOT_AUTHENTICATED");
            }
            return Data.Tokens[token];
        }

        private Reply listGroups(string projectId)
        {
            if (Data.Find(Data.Projects, projectId) == null)
            {
                throw error(404, "PROJECT_NOT_FOUND");
            }
            return new Reply(200, new { groups = Data.Groups.Where(g => (string)g["projectId"] == projectId) });
        }

        /// <summary>
        /// Keeps the id the client gave, or gives one, and answers with it.
        /// </summary>
        private Reply store(List<JObject> list, JObject entity)
        {
            if (string.IsNullOrEmpty((string)entity["name"]))
            {
                throw error(400, "NAME_REQUIRED");
            }
            if (string.IsNullOrEmpty((string)entity["_id"]))
            {
                entity["_id"] = Guid.NewGuid().ToString();
            }
            if (Data.Find(list, (string)entity["_id"]) != null)
            {
                throw error(409, "ALREADY_EXISTS");
            }
            list.Add(entity);
            return new Reply(201, new { data = new { _id = (string)entity["_id"] } });
        }

        private Reply createProject(JObject user, JObject project)
        {
            if (!(bool)user["canCreateProjects"])
            {
                throw error(403, "PERMISSION_DENIED");
            }
            project["attachmentsCreatePermissionValue"] = "YES";
            return store(Data.Projects, project);
        }

        private Reply createGroup(JObject group)
        {
            string projectId = (string)group["projectId"];
            if (Data.Find(Data.Projects, projectId) == null)
            {
                throw error(400, "PROJECT_NOT_FOUND");
            }
            requireGroupInProject((string)group["parentId"], projectId);
            return store(Data.Groups, group);
        }

        private Reply createTask(JObject task)
        {
            JObject project = Data.Find(Data.Projects, (string)task["projectId"]);
            if (project == null)
            {
                throw error(400, "PROJECT_NOT_FOUND");
            }
            requireGroupInProject((string)task["groupId"], (string)project["_id"]);
            var attachments = (task["attachments"] as JArray) ?? new JArray();
            if (attachments.Count > 0 && (string)project["attachmentsCreatePermissionValue"] != "YES")
            {
                throw error(403, "ATTACHMENTS_NOT_ALLOWED");
            }
            if (attachments.Any(a => !Data.Files.ContainsKey((string)a["_id"] ?? "")))
            {
                throw error(400, "FILE_NOT_FOUND");
            }
            return store(Data.Tasks, task);
        }

        private void requireGroupInProject(string groupId, string projectId)
        {
            if (groupId == null)
            {
                return;
            }
            var group = Data.Find(Data.Groups, groupId);
            if (group == null || (string)group["projectId"] != projectId)
            {
                throw error(400, "GROUP_NOT_FOUND");
            }
        }

        private Reply storeFile(JObject user, string filename, byte[] content)
        {
            if (string.IsNullOrEmpty(filename))
            {
                throw error(400, "FILENAME_REQUIRED");
            }
            string id = Guid.NewGuid().ToString();
            var file = new JObject
            {
                ["_id"] = id,
                ["type"] = "FILE",
                ["filename"] = filename,
                ["filesize"] = content.Length,
                ["url"] = Address + "files/" + id,
                ["addedBy"] = user["email"],
                ["addedAt"] = DateTime.UtcNow,
            };
            Data.Files[id] = file;
            Data.FileContents[id] = content;
            return new Reply(201, file);
        }
    }
}
