using System;

namespace App.Threading
{
    /// <summary>
    /// Thrown when text does not have the form a parser expects.
    /// </summary>
    [Serializable]
    public class ParseException : Exception
    {
        public ParseException(string message) : base(message)
        {
        }
    }
}
