namespace Life.Develop.Console
{
    /// <summary>
    /// Runs one typed line.
    /// </summary>
    public interface IConsoleCommandExecuter
    {
        bool Execute(string input);
    }
}
