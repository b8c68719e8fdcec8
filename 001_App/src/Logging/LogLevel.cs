namespace Logging
{
    /// <summary>
    /// Severity of a log entry, lowest first, so levels compare with &lt; and &gt;=.
    /// </summary>
    public enum LogLevel
    {
        Debug = 0,
        Info = 1,
        Warn = 2,
        Error = 3,
        Severe = 4,
        Fatal = 5,
    }
}
