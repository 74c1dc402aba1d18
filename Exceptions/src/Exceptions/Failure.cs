using System.Linq;

namespace Exceptions
{
    /// <summary>
    /// Wraps the error codes that came back from a failed call.
    /// </summary>
    public class Failure
    {
        private string[] errors;

        public Failure(string[] errorsIn)
        {
            errors = errorsIn;
        }

        /**
         * Returns a message to display, from errors we've mapped to useful messages.
         * If no message is mapped, empty string will display.
         */
        public string getNiceDisplayMessage()
        {
            // A null or empty array returns an empty message instead of indexing past the end.
            if (errors == null || (errors != null && errors.Length == 0))
            {
                return string.Empty;
            }

            // Only the first code is looked up. Any later codes are ignored for display.
            return Errors.ErrorMap.getErrorForCode(errors[0]);
        }
    }
}
