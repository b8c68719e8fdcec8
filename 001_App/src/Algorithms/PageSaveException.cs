using System;
using System.Runtime.Serialization;

namespace Algorithms
{
    /// <summary>
    /// Page save exception.
    /// </summary>
    [Serializable()]
    public sealed class PageSaveException : Exception
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public PageSaveException()
        {
        }

        /// <summary>
        /// Constructs from message
        /// </summary>
        /// <param name="a_message">Message.</param>
        public PageSaveException(string a_message)
            : base(a_message)
        {
        }


        /// <summary>
        /// Constructs from message and another exception
        /// </summary>
        /// <param name="a_message">Message.</param>
        /// <param name="a_inner">Exception.</param>
        public PageSaveException(string a_message, Exception a_inner)
            : base(a_message, a_inner)
        {
        }

        /// <summary>
        /// Deserialization
        /// </summary>
        /// <param name="info">Info.</param>
        /// <param name="context">Context.</param>
        PageSaveException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
