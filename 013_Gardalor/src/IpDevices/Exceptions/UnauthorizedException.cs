using System;
using System.Runtime.Serialization;


namespace Gardalor.IpDevices.Exceptions
{
    /// <summary>
    /// Exception should be thrown when service cannot authorize on the server 
    /// </summary>
    [Serializable]
    public class UnauthorizedException : ApplicationException
    {
        #region Constructors

        /// <summary>
        /// Creates exception with standard message.
        /// </summary>
        public UnauthorizedException()
            : base("Wrong login or password")
        {
        }

        /// <summary>
        ///  Creates exception with custom message.
        /// </summary>
        public UnauthorizedException(String message) : base(message)
        {
        }

        /// <summary>
        ///  Creates exception with custom message and inner exception.
        /// </summary>
        public UnauthorizedException(String message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        ///  Creates exception with serialization logic.
        /// </summary>
        protected UnauthorizedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
