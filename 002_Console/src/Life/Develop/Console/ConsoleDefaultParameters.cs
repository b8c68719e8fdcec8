/*
 * Built-in parsers for bool, int, float and string parameters. Each returns the boxed value, or
 * null when the text does not parse, and the command executer treats null as an invalid parameter.
 */
using System;

namespace Life.Develop.Console
{
    public class ConsoleDefaultParameters
    {
        [ConsoleParameterParserAttribute(typeof(bool))]
        public static object ParseBool(string value)
        {
            bool result;
            if (bool.TryParse(value, out result))
            {
                return result;
            }
            return null;
        }

        [ConsoleParameterParserAttribute(typeof(int))]
        public static object ParseInt(string value)
        {
            int result;
            if (int.TryParse(value, out result))
            {
                return result;
            }
            return null;
        }

        [ConsoleParameterParserAttribute(typeof(float))]
        public static object ParseFloat(string value)
        {
            // float.TryParse follows the current culture, so whether "0.3" parses depends on the
            // machine's decimal separator.
            float result;
            if (float.TryParse(value, out result))
            {
                return result;
            }
            return null;
        }

        [ConsoleParameterParserAttribute(typeof(string))]
        public static object ParseString(string value)
        {
            return value;
        }
    }
}
