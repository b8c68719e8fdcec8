using System;
using System.Runtime.Serialization;

namespace Algorithms
{
    /// <summary>
    /// Page load exception.
    /// </summary>
    [Serializable()]
    public sealed class PageLoadException : Exception
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public PageLoadException()
        {
        }

        /// <summary>
        /// Creates with message
        /// </summary>
        /// <param name="message">Message.</param>
        public PageLoadException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Creates with message and another exception
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="inner">Inner.</param>
        public PageLoadException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Deserialization 
        /// </summary>
        /// <param name="info">Info.</param>
        /// <param name="context">Context.</param>
        PageLoadException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
