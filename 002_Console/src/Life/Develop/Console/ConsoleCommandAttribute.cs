/*
 * Marks a public method as a console command, giving the name typed at the console and the default
 * parameter text that suggestions append.
 */
using System;

namespace Life.Develop.Console
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ConsoleCommandAttribute : Attribute
    {
        private readonly string commandName_;
        private readonly string commandParams_;
        public string CommandName { get { return commandName_; } }
        public string CommandParams { get { return commandParams_; } }


        /// <summary>
        /// With no default parameters, a suggestion becomes the name followed by one space.
        /// </summary>
        public ConsoleCommandAttribute(string commandName) :
            this(commandName, string.Empty)
        {
        }

        public ConsoleCommandAttribute(string commandName, string commandParams)
        {
            commandName_ = commandName;
            commandParams_ = commandParams;
        }
    }
}
