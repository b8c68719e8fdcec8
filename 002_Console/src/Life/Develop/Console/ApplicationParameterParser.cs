using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Life.Develop.Console
{
    public class ApplicationParameterParser
    {
        [ConsoleParameterParserAttribute(typeof(Vector3))]
        public static object ParseVector3(string value)
        {
            Vector3 result = Vector3.zero;

            // Each match is an optional minus sign, optional digits, a dot and one or more digits.
            // "(0.0,1.5,2.0)" gives 0.0, 1.5 and 2.0, and anything other than exactly three matches
            // is rejected.
            Regex reg = new Regex(@"-?[0-9]*[.][0-9]+");
            MatchCollection numberCollection = reg.Matches(value);

            if (numberCollection.Count != 3)
            {
                return null;
            }
            
            for (int i = 0; i < 3; i++)
            {
                result[i] = (float)ConsoleParameterParserExecuter.Instance.Parse(typeof(float), numberCollection[i].Value);
            }
                
            return result;
        }

        [ConsoleParameterParserAttribute(typeof(Type))]
        public static object ParseMonoBehaviour(string value)
        {
            // Returns null for a name it cannot resolve, which the executer reports as an invalid
            // parameter.
            return Type.GetType(value);
        }
    }
}
