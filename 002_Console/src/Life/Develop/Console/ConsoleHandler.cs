/*
 * Singleton facade the GUI talks to. It forwards execution, suggestions and history to one
 * ConsoleCommandExecuter and records each execution's message in the shared ConsoleLogger.
 * Instance creates it on first access with the shared parser, which triggers the reflection scans
 * for both parsers and commands.
 */
using System.Collections.Generic;

namespace Life.Develop.Console
{
	public class ConsoleHandler : IConsoleCommandExecuter, IConsoleCommandHistory, IConsoleCommandList
    {
        private ConsoleLogger logger;
        private ConsoleCommandExecuter commandExecuter;


        protected ConsoleHandler()
            : this(ConsoleParameterParserExecuter.Instance)
        {
        }

        protected ConsoleHandler(ConsoleParameterParserExecuter parser)
        {
            logger = ConsoleLogger.Instance;
            commandExecuter = new ConsoleCommandExecuter(parser);
        }

        public List<ConsoleLog> LogEntries
        {
            get { return logger.Logs; }
        }

		protected static ConsoleHandler ms_instance = null;

		public bool Execute(string input)
		{
            string result = string.Empty;

            bool executed = commandExecuter.Execute(input, ref result);

            if (executed)
            {
                // On success the message is "] " followed by the input.
                logger.Log(result, string.Empty, ConsoleLogType.InternalInfo);
            }
            else
            {
                logger.Log(result, string.Empty, ConsoleLogType.InternalError);
            }

            // Returns true whether or not the command ran. The result appears only as an
            // InternalInfo or InternalError log entry.
            return true;
		}


        public string GetNearestAutoComplete(string input)
        {
            return commandExecuter.GetNearestAutoComplete(input);
        }

        public List<ConsoleCommand> GetAutocompleteList(string input)
        {
            return commandExecuter.GetAutocompleteList(input);
        }

        public List<string> CommandHistory
        {
            get { return commandExecuter.CommandHistory; }
        }

		static public ConsoleHandler Instance
		{
			get
			{
				if (ms_instance == null)
				{
                    ms_instance = new ConsoleHandler();
				}
				return ms_instance;
			}
		}
	}
}
