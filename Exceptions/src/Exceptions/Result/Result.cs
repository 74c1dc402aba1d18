using Exceptions.Interfaces;

namespace Exceptions.Result
{
    /// <summary>
    /// Holds the outcome of a call: the data, the failure details and the HTTP status.
    /// </summary>
    public class Result<T> : IResult<T>
    {
        private bool _success;
        private Failure _failure;
        private T _data;

        /**
         * returns true if the _data is set
         */
        public bool Success
        {
            get
            {
                // Success depends only on Data being non-null. Failure and Code are not consulted,
                // so a non-null value type T always counts as success.
                return _data != null;                    
            }            
        }

        /**
         * Returns the Failure object which contains the error(s)
         */
        public Failure Failure { get { return _failure; } set { _failure = value; } }

        /**
         * Returns the data that can be of any type but will be based on the type T passed to the class during creation
         */
        public T Data { get { return _data; } set { _data = value; } }        
    
        /**
         * returns httpstatuscode of response
         */
        public System.Net.HttpStatusCode Code { get; set; }
    }
}
