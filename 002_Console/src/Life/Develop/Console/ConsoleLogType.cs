using System;

namespace Life.Develop.Console
{
    /// <summary>
    /// The kinds of console log entries, as flags so that a filter can hold several.
    /// </summary>
    [Flags]
    public enum ConsoleLogType
    {
        None = 0,
        Debug = 1,
        Info = 2,
        Warning = 4,
        Error = 8,
        InternalInfo = 16,
        InternalError = 32,
        InternalAll = InternalInfo | InternalError
    }
}
