/*
 * Holds the tokens, client credentials, expiry and creation time of an authentication reply as
 * plain settable properties, with the access token kept in an explicit backing field.
 */
using System;

namespace Exceptions.Result
{
    public class AuthenticationResponse
    {
        private string access_token;

        public string Access_token 
        {
            get
            {
                return access_token;
            }

            set 
            {
                access_token = value;
            }
        }

        public string refresh_token { get; set; }
        public string clientId { get; set; }
        public string secret { get; set; }
        public string expires_in { get; set; }
        public DateTime created { get; set; }
    }
}
