using System;

namespace Logging
{
    /// <summary>
    /// Writes objects as serialized text through a shared Behaviors.Serializer with default
    /// options.
    /// </summary>
    public static class ObjectText
    {
        private static readonly Behaviors.Serializer serializer = new Behaviors.Serializer(null);

        public static String Serialize(Object value)
        {
            return ObjectText.serializer.Serialize(value);
        }

        /// <summary>
        /// The serialized text, indented for reading in a log.
        /// </summary>
        public static String A(Object value)
        {
            return ObjectText.serializer.Prettify(ObjectText.serializer.Serialize(value));
        }
    }
}
