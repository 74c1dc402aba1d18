/*
 * Starts a TaskServer inside the test process on a free loopback port, seeded with one user and
 * fixed projects and groups. It also builds a HandlerService aimed at that server's address. Each
 * instance owns its own server, so a test can hold two at once, as ServiceTests does, and Dispose
 * stops the server.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Service_Connectors;
using ValneTiaServer;

namespace Tests.Support
{
    /// <summary>
    /// The server stand-in, started in the test process on a free port, and a HandlerService
    /// pointed at it.
    /// </summary>
    public class ServerSetup : IDisposable
    {
        public const string Email = "ada@example.test";
        public const string Password = "correct horse";
        public readonly TaskServer Server;
        public readonly HandlerService Service;

        /// <summary>
        /// canCreateProjects goes into the user record, so a test can build a server whose user may
        /// not create projects.
        /// </summary>
        public ServerSetup(bool canCreateProjects = true)
        {
            var data = new ServerData();
            data.AddUser(Email, Password, canCreateProjects);
            data.Projects.Add(Newtonsoft.Json.Linq.JObject.Parse("{\"_id\":\"p-launch\",\"name\":\"Launch\",\"attachmentsCreatePermissionValue\":\"YES\"}"));
            data.Projects.Add(Newtonsoft.Json.Linq.JObject.Parse("{\"_id\":\"p-ops\",\"name\":\"Operations\",\"attachmentsCreatePermissionValue\":\"NO\"}"));
            data.Groups.Add(Newtonsoft.Json.Linq.JObject.Parse("{\"_id\":\"g-todo\",\"projectId\":\"p-launch\",\"name\":\"To do\"}"));
            Server = new TaskServer(data, FreePort());
            Server.Start();
            Service = new HandlerService(Server.Address, () => null);
        }

        /// <summary>
        /// Binding port 0 on loopback makes the operating system assign a free port. The probe
        /// reads that port and then releases it for the server to use.
        /// </summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void SignIn()
        {
            // The login result goes to handleSuccessfulAuthentication, and after that, calls that
            // gave null before sign-in succeed.
            Service.Authentication.handleSuccessfulAuthentication(Service.Authentication.doBasicLogin(Email, Password).Result);
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }
}
