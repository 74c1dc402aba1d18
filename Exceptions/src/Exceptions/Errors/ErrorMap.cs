/*
 * Turns an error code string into a user-facing message by looking it up in a static table filled
 * once by the static constructor; getErrorForCode returns string.Empty for any code not in the
 * table.
 */
using System.Collections.Generic;

namespace Exceptions.Errors
{
    public class ErrorMap
    {
        private static Dictionary<string, string> mapping;

        private static string AUTHENTICATION_FAILED = "AUTHENTICATION_FAILED";
        private static string OFFLINE = "OFFLINE";

        static ErrorMap()
        {
            mapping = new Dictionary<string, string>();
            mapping[AUTHENTICATION_FAILED] = "Incorrect email address and/or password.";
            mapping[OFFLINE] = "We were unable to connect you to our server. Please check your internet connection, try again in a few minutes and if the problem persists, contact support@helpdesk.example";
        }

        /// <summary>
        /// Only the two codes added in the static constructor are found.
        /// </summary>
        public static string getErrorForCode(string code)
        {
            if(mapping.ContainsKey(code))
            {
                return mapping[code];
            }

            return string.Empty;
        }
    }
}
