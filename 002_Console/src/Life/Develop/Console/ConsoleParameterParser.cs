/*
 * Pairs a name with a parse method. The private setters leave assignment to the constructor.
 */
using System;
using System.Reflection;

namespace Life.Develop.Console
{
    public class ConsoleParameterParser
    {
        public string Name { get; private set; }
        public MethodInfo MethodInfo { get; private set; }
        
        public ConsoleParameterParser(string name, MethodInfo methodInfo)
        {
            Name = name;
            MethodInfo = methodInfo;
        }
    }
}
