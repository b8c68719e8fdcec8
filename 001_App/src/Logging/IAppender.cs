using System;

namespace Logging
{
    /// <summary>
    /// A destination for log entries, registered with Log.RegisterAppenders.
    /// </summary>
    public interface IAppender
    {
        /// <summary>
        /// Writes an entry that ShouldLog accepted.
        /// </summary>
        void Write(LogEvent entry);

        String GetTypeName();

        /// <summary>
        /// Whether entries of the level are written to this appender.
        /// </summary>
        Boolean ShouldLog(LogLevel level);
    }
}
