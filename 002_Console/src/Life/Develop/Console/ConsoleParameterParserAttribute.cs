/*
 * Marks a public method as the text parser for one parameter type, and the registry keys its table
 * by CommandType.
 */
using System;

namespace Life.Develop.Console
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ConsoleParameterParserAttribute : Attribute
    {
        public Type CommandType { get; private set; }

        public ConsoleParameterParserAttribute(Type commandName)
            : base()
        {
            CommandType = commandName;
        }
    }
}
