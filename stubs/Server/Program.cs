// Stand-in for the ValneTia task server: starts TaskServer on 127.0.0.1.
using System;
using System.IO;
using System.Threading;

namespace ValneTiaServer
{
    public static class Program
    {
        /// <summary>
        /// ValneTiaServer [--port N] [--data FILE] [--user EMAIL:PASSWORD]...
        /// The data file (data.json beside the program by default) gives the users, projects and
        /// groups; each --user adds a user who may create projects.
        /// </summary>
        public static int Main(string[] args)
        {
            int port = 8080;
            string dataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");
            var users = new System.Collections.Generic.List<string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--data": dataFile = args[i + 1]; break;
                    case "--user": users.Add(args[i + 1]); break;
                    default:
                        Console.Error.WriteLine("usage: ValneTiaServer [--port N] [--data FILE] [--user EMAIL:PASSWORD]...");
                        return 2;
                }
            }

            var data = ServerData.Load(dataFile);
            foreach (var user in users)
            {
                int colon = user.IndexOf(':');
                data.AddUser(user.Substring(0, colon), user.Substring(colon + 1), true);
            }
            using (var server = new TaskServer(data, port))
            {
                server.Start();
                Console.WriteLine("ValneTia server stand-in listening on {0} with {1} users", server.Address, data.Users.Count);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
