using System.Net;

namespace Exceptions.Interfaces
{
    /// <summary>
    /// The contract for call outcomes. Success is read-only and follows from Data.
    /// </summary>
    public interface IResult<T>
    {
        /**
         * returns true if the data is set
         */        
        bool Success { get;}

        /**
         * Returns the data that can be of any type but will be based on the type T passed to the class during creation
         */        
        T Data {get;set;}

        /**
         * Returns the Failure object which contains the error(s)
         */        
        Failure Failure {get;set;}

        /**
         * returns httpstatuscode of response
         */               
        HttpStatusCode Code { get; set; }
    }
}
