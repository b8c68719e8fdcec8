using System;

namespace Logging
{
    /// <summary>
    /// One log entry: its level, time, context names (the tags it was logged under) and message.
    /// ToString gives the message.
    /// </summary>
    public sealed class LogEvent
    {
        private readonly LogLevel level;
        private readonly DateTime timestamp;
        private readonly String[] contextNames;
        private readonly String message;

        public LogEvent(LogLevel level, DateTime timestamp, String[] contextNames, String message)
        {
            this.level = level;
            this.timestamp = timestamp;
            this.contextNames = contextNames ?? new String[0];
            this.message = message ?? String.Empty;
        }

        public LogLevel Level()
        {
            return this.level;
        }

        /// <summary>
        /// Local time at which the entry was logged.
        /// </summary>
        public DateTime Timestamp()
        {
            return this.timestamp;
        }

        /// <summary>
        /// Empty when the entry was logged without a tag.
        /// </summary>
        public String[] ContextNames()
        {
            return this.contextNames;
        }

        public override String ToString()
        {
            return this.message;
        }
    }
}
