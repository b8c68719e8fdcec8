using System;
using System.Runtime.Serialization;

namespace Algorithms
{
    /// <summary>
    /// Page format exception.
    /// </summary>
    [Serializable()]
    public class PageFormatException : Exception
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public PageFormatException()
        {
        }

        /// <summary>
        /// Constructs from message
        /// </summary>
        /// <param name="a_message">Message.</param>
        public PageFormatException(string a_message)
            : base(a_message)
        {
        }


        /// <summary>
        /// Constructs from message and another exception
        /// </summary>
        /// <param name="a_message">Message.</param>
        /// <param name="a_inner">Exception.</param>
        public PageFormatException(string a_message, Exception a_inner)
            : base(a_message, a_inner)
        {
        }

        /// <summary>
        /// Deserialization
        /// </summary>
        /// <param name="info">Info.</param>
        /// <param name="context">Context.</param>
        protected PageFormatException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
