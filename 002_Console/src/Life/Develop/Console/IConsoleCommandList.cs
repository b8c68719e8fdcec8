using System.Collections.Generic;

namespace Life.Develop.Console
{
    /// <summary>
    /// Completes a partly typed command name.
    /// </summary>
    public interface IConsoleCommandList
    {
        string GetNearestAutoComplete(string input);

        List<ConsoleCommand> GetAutocompleteList(string input);
    }
}
