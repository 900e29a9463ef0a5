using System;
using System.Runtime.Serialization;

namespace Mobile.Business
{
    /// <summary>
    /// This is a personalized exception to handle faults going over web service boundaries.
    /// </summary>
    [Serializable]
    public abstract class HandlerException : ApplicationException
    {
        /// <summary>
        /// constructor - uses base constructor to add 1st argument as the exception message
        /// </summary>
        /// <param name="message">the exception message to add to the base exception</param>
        public HandlerException(string message) : base(message)
        { }

        /// <summary>
        /// constructor - uses base constructor to add 1st & 2nd arguments as the exception message and the inner exception
        /// </summary>
        /// <param name="message">the exception message to add to the base exception</param>
        /// <param name="innerException">the inner exception</param>
        public HandlerException(string message, Exception innerException) : base(message, innerException)
        { }

        /// <summary>
        /// constructor - called to deserialize the passed in parameters
        /// </summary>
        /// <param name="info">serialization info to be passed into the base constructor</param>
        /// <param name="context">streaming context to be passed into the base constructor</param>
        public HandlerException(SerializationInfo info, StreamingContext context) : base(info, context) { }

    }

}
