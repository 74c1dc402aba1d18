using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;

namespace Service_Connectors
{
    /// <summary>
    /// The add-in's way to the task server. Its creator hands in the server's address and where
    /// the proxy comes from; the proxy is asked for at every call, so a changed choice applies to
    /// the next one.
    /// </summary>
    public class HandlerService
    {
        private readonly Uri serverAddress;
        private readonly Func<IWebProxy> proxy;

        public HandlerService(string serverAddressIn, Func<IWebProxy> proxyIn)
        {
            serverAddress = new Uri(serverAddressIn.EndsWith("/") ? serverAddressIn : serverAddressIn + "/");
            proxy = proxyIn;
            Authentication = new Authentication(this);
            Projects = new Projects(this);
            Groups = new Groups(this);
            Tasks = new Tasks(this);
            Uploads = new Uploads(this);
        }

        public Authentication Authentication { get; private set; }
        public Projects Projects { get; private set; }
        public Groups Groups { get; private set; }
        public Tasks Tasks { get; private set; }
        public Uploads Uploads { get; private set; }

        /// <summary>
        /// The token of the signed-in user; null when nobody is signed in.
        /// </summary>
        internal string Token { get; set; }

        /// <summary>
        /// A client for one call, through the current proxy and with the token when there is one.
        /// </summary>
        internal HttpClient createClient()
        {
            IWebProxy currentProxy = proxy == null ? null : proxy();
            var handler = new HttpClientHandler { Proxy = currentProxy, UseProxy = currentProxy != null };
            var client = new HttpClient(handler) { BaseAddress = serverAddress };
            if (Token != null)
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Token);
            }
            return client;
        }

        /// <summary>
        /// An entity or request body in its own JSON form.
        /// </summary>
        internal static StringContent json(object body)
        {
            return new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
        }
    }
}
