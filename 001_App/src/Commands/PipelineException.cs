/*
 * Defines the exception for pipeline failures, with message and inner-exception constructors and a
 * private constructor used for deserialization.
 */
namespace Commands {
    using System;
    using System.Runtime.Serialization;

    public sealed class PipelineException : Exception {
        // Methods
        public PipelineException(string message) : base(message) {
        }

        public PipelineException(string message, Exception inner) : base(message, inner) {
        }

        private PipelineException(SerializationInfo info, StreamingContext context) : base(info, context) {
        }
    }
}
