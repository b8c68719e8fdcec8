/*
 * Log entry holding a message, a stack trace and a type, all set once by the constructor.
 */
namespace Life.Develop.Console
{
    public class ConsoleLog
    {
        public ConsoleLog(string logString, string stackTrace, ConsoleLogType logType)
        {
            logString_ = logString;
            stackTrace_ = stackTrace;
            logType_ = logType;
        }

        public string LogString { get { return logString_; } }
        public string StackTrace { get { return stackTrace_; } }
        public ConsoleLogType LogType { get { return logType_; } }
        public bool IsInternal { get { return isInternal_; } }

        /// <summary>
        /// Joins message and trace with a blank line between them, so an entry with an empty trace
        /// still ends in two newlines.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}\n\n{1}", LogString, StackTrace);
        }

        private string logString_;
        private string stackTrace_;
        private ConsoleLogType logType_ = ConsoleLogType.Info;
        private bool isInternal_;

    }
}
