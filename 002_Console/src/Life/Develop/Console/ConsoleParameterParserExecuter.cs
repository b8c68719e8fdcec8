/*
 * Maps parameter types to parse methods, found once by scanning the executing assembly when the
 * singleton is first created. Parse dispatches on the exact Type. A missing parser and a parser
 * returning null both yield null, which the command executer reports as an invalid parameter.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Life.Develop.Console
{
    public class ConsoleParameterParserExecuter
    {
        protected delegate object ParseDelegate(string value);

        private readonly Dictionary<Type, MethodInfo> parameterParseMethods = new Dictionary<Type, MethodInfo>();

		protected ConsoleParameterParserExecuter()
		{
            Initialize();
		}

		private static ConsoleParameterParserExecuter instance = null;

        private void Initialize()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            foreach (Type type in assembly.GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods())
                {
                    object[] attributeSet = method.GetCustomAttributes(true);

                    foreach (object attribute in attributeSet)
                    {
                        if (attribute is ConsoleParameterParserAttribute)
                        {
                            ConsoleParameterParserAttribute parserAttribute = attribute as ConsoleParameterParserAttribute;
                            // A second parser for the same type makes Add throw, and creating
                            // Instance fails.
                            parameterParseMethods.Add(parserAttribute.CommandType, method);
                        }
                    }
                }
            }
        }

        public object Parse(Type parameterType, string value)
        {
            // Lookup is by the exact type, so a derived type finds no parser unless one is
            // registered for it.
            if (!parameterParseMethods.ContainsKey(parameterType))
            {
                return null;
            }

            MethodInfo parameterParseMethod = parameterParseMethods[parameterType];
            // Invoked with no target and the text as its only argument.
            object parseResult = parameterParseMethod.Invoke(null, new object[] { value });
            
            return parseResult;
        }


        static public ConsoleParameterParserExecuter Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new ConsoleParameterParserExecuter();
				}
				return instance;
			}
		}
    }
}
