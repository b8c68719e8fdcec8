/*
 * Builds the command table once by reflection and answers suggestion queries against it.
 * Construction scans every public method of every type in the executing assembly for
 * ConsoleCommandAttribute. The executer looks commands up by exact name, while suggestions match
 * case-insensitive prefixes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Life.Develop.Console
{
    public class ConsoleCommandList : IConsoleCommandList
    {
        /// <summary>
        /// Equal names compare as 0, a name that is a prefix of the other sorts first, and every
        /// other pair compares as 1.
        /// </summary>
        private class CommandNameComparer : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                if (x.Equals(y)) return 0;
                if (y.StartsWith(x)) return -1;
                return 1;
            }
        }

        private Dictionary<string, ConsoleCommand> commands_;
        public Dictionary<string, ConsoleCommand> Commands { get { return commands_; } }

        public ConsoleCommandList()
        {
            InitCommands();
        }

        private void InitCommands()
        {
            SortedDictionary<string, ConsoleCommand> sortedCommands = new SortedDictionary<string, ConsoleCommand>(new CommandNameComparer());

            Assembly assembly = Assembly.GetExecutingAssembly();
            foreach (Type type in assembly.GetTypes())
            {
                // GetMethods returns only public methods, inherited ones included. The executer
                // invokes each command with no target, which suits static methods.
                foreach (MethodInfo method in type.GetMethods())
                {
                    object[] attributeSet = method.GetCustomAttributes(true);
                    foreach (object attribute in attributeSet)
                    {
                        if (attribute is ConsoleCommandAttribute)
                        {
                            ConsoleCommandAttribute commandAttribute = attribute as ConsoleCommandAttribute;
                            ConsoleCommand command = new ConsoleCommand(commandAttribute.CommandName, commandAttribute.CommandParams, method);
                            // Registering a name twice makes construction throw an
                            // ArgumentException, either here or in the copy below.
                            sortedCommands.Add(command.Name, command);
                        }
                    }
                }
            }

            // The copy uses the default string comparer, so lookups are plain case-sensitive
            // equality.
            commands_ = new Dictionary<string, ConsoleCommand>(sortedCommands);
        }


        /// <summary>
        /// Extends the input to the longest prefix shared by every match. For "ent_c" the matches
        /// are ent_create and ent_create_at_position. The prefix grows one character at a time from
        /// the first match's name until "ent_create_" fails or "ent_create" runs out, so either
        /// order returns "ent_create". A single match returns its full name, and no match returns
        /// the input.
        /// </summary>
        public string GetNearestAutoComplete(string input)
        {
            var commandsList = GetAutocompleteList(input);
            if (commandsList.Count > 1)
            {
                ConsoleCommand firstFoundCommand = commandsList[0];
                string currentString = input;
                string currentSubString = firstFoundCommand.Name.Substring(0, currentString.Length);
                while (currentSubString.Length <= firstFoundCommand.Name.Length)
                {
                    foreach (ConsoleCommand cmd in commandsList)
                    {
                        if (!cmd.Name.StartsWith(currentSubString))
                        {
                            return currentString;
                        }
                    }
                    currentString = currentSubString;
                    if (currentString.Length == firstFoundCommand.Name.Length) break;
                    currentSubString = firstFoundCommand.Name.Substring(0, currentString.Length + 1);
                }
                return commandsList[0].Name;
            }
            else if (commandsList.Count > 0)
            {
                return commandsList[0].Name;
            }

            return input;
        }

        public List<ConsoleCommand> GetAutocompleteList(string input)
        {
            List<ConsoleCommand> autocompleteCommands = new List<ConsoleCommand>();
            // Null or empty input gives no suggestions.
            if (!string.IsNullOrEmpty(input))
            {
                foreach (var key in Commands.Keys)
                {
                    if (key.StartsWith(input, StringComparison.CurrentCultureIgnoreCase))
                    {
                        autocompleteCommands.Add(Commands[key]);
                    }
                }
            }

            return autocompleteCommands;
        }
    }
}
