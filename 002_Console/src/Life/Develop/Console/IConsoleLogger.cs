namespace Life.Develop.Console
{
    /// <summary>
    /// Takes console log entries.
    /// </summary>
    public interface IConsoleLogger
    {
        void Log(string logString, string stackTrace, ConsoleLogType logType);

        void Log(string logString);
    }
}
