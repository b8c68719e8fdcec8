/*
 * Immutable record pairing a command name and its default parameter text with the method that runs
 * it. The command list builds these from attributes, and the executer invokes the method.
 */
using System;
using System.Reflection;

namespace Life.Develop.Console
{
    public class ConsoleCommand
    {
        private readonly string name_;
        public string Name { get { return name_; } }

        private readonly string defaultParameters_;
        public string DefaultParameters { get { return defaultParameters_; } }

        private readonly MethodInfo methodInfo_;
        public MethodInfo MethodInfo { get { return methodInfo_; } }

        public ConsoleCommand(string name, string defaultParameters, MethodInfo methodInfo)
        {
            name_ = name;
            defaultParameters_ = defaultParameters;
            methodInfo_ = methodInfo;
        }
    }
}
