/*
 * Turns one input line into a reflected call. The first space-separated word picks the command,
 * each remaining word is parsed into the matching parameter's type, and the method is invoked with
 * the parsed values. Successful lines are stored newest first as history. Failures return a
 * message through the ref result and leave history unchanged.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Life.Develop.Console
{
    public class ConsoleCommandExecuter : IConsoleCommandExecuter, IConsoleCommandHistory, IConsoleCommandList
    {
        private List<string> commandHistory_;

        private ConsoleCommandList commandList;
        private ConsoleParameterParserExecuter parser;
        private readonly char[] commandSeparators = { ' ' };

        public ConsoleCommandExecuter(ConsoleParameterParserExecuter parser)
        {
            this.parser = parser;

            commandList = new ConsoleCommandList();
            commandHistory_ = new List<string>();
        }



        public bool Execute(string input)
        {
            // Overload for callers that do not need the message.
            string _dummy = string.Empty;
            return Execute(input, ref _dummy);
        }

        public bool Execute(string input, ref string result)
        {
            if (string.IsNullOrEmpty(input))
            {
                result = "Command is empty.";
                return false;
            }

            // Splitting on single spaces turns a double or trailing space into an empty word that
            // counts as a parameter. "gfx_quality  2" yields three words, fails the count check
            // against one parameter, and nothing runs.
            String[] commandInput = input.Split(commandSeparators);
            // Exact, case-sensitive lookup, unlike the case-insensitive prefix matching used for
            // suggestions.
            if (!commandList.Commands.ContainsKey(commandInput[0]))
            {
                result = "Can't find command " + commandInput[0] + ".";
                return false;
            }


            MethodInfo commandMethodInfo = commandList.Commands[commandInput[0]].MethodInfo;
            var commandParameters = commandMethodInfo.GetParameters();
            if (commandParameters.Length != commandInput.Length - 1)
            {
                result = "Wrong parameter count for command " + commandInput[0] + ".";
                return false;
            }

            object[] finalParameters = new object[commandParameters.Length];
            for (int i = 0; i < commandParameters.Length; ++i)
            {
                var parameter = commandParameters[i];
                var parameterInput = commandInput[i + 1];
                
                // A type with no registered parser and text that fails to parse both give null,
                // rejecting the whole line before any call.
                var result_parse = parser.Parse(parameter.ParameterType, parameterInput);
                if (result_parse == null)
                {
                    result = "] Invalid parameter for command " + commandInput[0] + ".";
                    return false;
                }

                finalParameters[i] = result_parse;
            }

            result = ExecuteFinal(commandMethodInfo, finalParameters, input);
            return true;
        }



        private string ExecuteFinal(MethodInfo methodInfo, object[] parameters, string input)
        {
            // The method is invoked with no target. An exception from a command propagates out of
            // Execute before the history insert.
            methodInfo.Invoke(null, parameters);

            // Index 0 is the newest entry, which the GUI's history browsing depends on.
            commandHistory_.Insert(0, input);

            return ("] " + input);
        }


        public string GetNearestAutoComplete(string input)
        {
            return commandList.GetNearestAutoComplete(input);
        }

        public List<ConsoleCommand> GetAutocompleteList(string input)
        {
            return commandList.GetAutocompleteList(input);
        }

        public List<string> CommandHistory
        {
            get { return commandHistory_; }
        }
    }
}
