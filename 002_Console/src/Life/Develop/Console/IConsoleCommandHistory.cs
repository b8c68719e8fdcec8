using System.Collections.Generic;

namespace Life.Develop.Console
{
    /// <summary>
    /// The lines that ran, newest first.
    /// </summary>
    public interface IConsoleCommandHistory
    {
        List<string> CommandHistory { get; }
    }
}
