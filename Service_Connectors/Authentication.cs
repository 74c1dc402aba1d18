using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Exceptions;
using Exceptions.Interfaces;
using Exceptions.Result;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Service_Connectors
{
    public class Authentication
    {
        private const string AUTHENTICATION_FAILED = "AUTHENTICATION_FAILED";
        private const string OFFLINE = "OFFLINE";
        private readonly HandlerService service;

        internal Authentication(HandlerService serviceIn)
        {
            service = serviceIn;
        }

        /// <summary>
        /// Signs in with email and password. The result holds the token, or a failure coded
        /// AUTHENTICATION_FAILED when the server refuses the password and OFFLINE when it cannot be
        /// reached; Code is the server's HTTP status.
        /// </summary>
        public async Task<IResult<string>> doBasicLogin(string user, string password)
        {
            var result = new Result<string>();
            try
            {
                using (var client = service.createClient())
                using (var response = await client.PostAsync("auth/login", HandlerService.json(new { email = user, password = password })))
                {
                    result.Code = response.StatusCode;
                    string body = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        result.Data = JsonConvert.DeserializeObject<AuthenticationResponse>(body).Access_token;
                    }
                    else if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
                    {
                        result.Failure = new Failure(new[] { AUTHENTICATION_FAILED });
                    }
                    else
                    {
                        result.Failure = new Failure(errorCodes(body, response.StatusCode));
                    }
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is WebException || e is TaskCanceledException)
            {
                result.Failure = new Failure(new[] { OFFLINE });
            }
            return result;
        }

        /// <summary>
        /// Keeps the token of a successful sign-in for the calls that follow.
        /// </summary>
        public void handleSuccessfulAuthentication(IResult<string> result)
        {
            service.Token = result.Data;
        }

        /// <summary>
        /// Forgets the token, so later calls are refused until the next sign-in.
        /// </summary>
        public void signOut()
        {
            service.Token = null;
        }

        private static string[] errorCodes(string body, HttpStatusCode code)
        {
            try
            {
                var errors = JObject.Parse(body)["errors"];
                if (errors != null)
                {
                    return errors.ToObject<string[]>();
                }
            }
            catch (JsonException)
            {
            }
            return new[] { code.ToString() };
        }
    }
}
