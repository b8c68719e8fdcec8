/*
 * Exception the cache-session handlers use to wrap engine failures, keeping the original as the
 * inner exception. The private constructor serves deserialization through the base class.
 */
using System;
using System.Runtime.Serialization;

namespace Messages
{
    public sealed class SessionException : System.Exception
    {
        public SessionException(string message)
            : base(message)
        {
        }

        public SessionException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        private SessionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
