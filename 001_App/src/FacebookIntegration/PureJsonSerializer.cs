/*
 * Converts between JSON text and Hashtable, ArrayList, string, double, bool and null values.
 * Parsing moves one index, passed by ref, through a char array: ReadToken and PeekToken classify
 * the next token, ParseValue dispatches on it, and ParseObject and ParseArray recurse back into
 * ParseValue. WriteValue picks a writer by runtime type and returns false on any unsupported type.
 * The last input text and failure position are kept in static fields, so the error queries
 * describe only the most recent Parse call.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Text2;

namespace FacebookIntegration
{
    public class JsonCodec
    {
        /// <summary>
        /// Token codes returned by ReadToken. WORD_BREAK means end of input or a character that
        /// starts no token, and the parsers treat it as failure.
        /// </summary>
        const int WORD_BREAK = 0;
        const int BEGIN_OBJECT = 1;
        const int END_OBJECT = 2;
        const int BEGIN_ARRAY = 3;
        const int END_ARRAY = 4;
        const int NAME_SEPARATOR = 5;
        const int VALUE_SEPARATOR = 6;
        const int QUOTATION_MARK = 7;
        const int NUMBER = 8;
        const int BOOLEAN = 9;
        const int FALSE = 10;
        const int NULL = 11;

        const int BUFFER_SIZE = 2000;

        /// <summary>
        /// Text of the last non-null Parse input, read back by GetErrorContext.
        /// </summary>
        protected static string InputText = Messages2.ct();
        /// <summary>
        /// -1 means no error. After a failed Parse it holds the position the shared index had
        /// reached when parsing gave up.
        /// </summary>
        protected static int ErrorIndex = -1;

        /// <summary>
        /// Parses one JSON value from the start of the text and ignores any characters after it.
        /// The literal null and a failure both return null, so HasError tells them apart. A null
        /// argument returns null and leaves ErrorIndex unchanged. A malformed number, such as a
        /// lone '-', throws FormatException instead of returning.
        /// </summary>
        public static object Parse(string jsonString)
        {

            InputText = jsonString;

            if(InputText != null)
            {
                char[] charArray = InputText.ToCharArray();
                int index = 0;
                bool success = true;

                object returnVal = ParseValue(charArray, ref index, ref success);

                // Set on every parse, so the error state never carries over from an earlier call.
                if(success) ErrorIndex = -1;
                else        ErrorIndex = index;

                return returnVal;
            }

            return null;
        }

        public static string Serialize(object data)
        {
            StringBuilder builder = new StringBuilder(BUFFER_SIZE);
            // Null comes back when data or any value nested in it has no supported type.
            bool success = WriteValue(data, builder);
            
            return (success ? builder.ToString() : null);
        }

        public static bool HasError()
        {
            return (ErrorIndex != -1 ? true : false);
        }

        public static int GetErrorIndex()
        {
            return ErrorIndex;
        }

        /// <summary>
        /// Returns the slice from 5 characters before ErrorIndex to 15 after it, clipped to the
        /// text, so at most 21 characters. Example: ErrorIndex 3 in a 10-character text clips to
        /// 0..9, the whole text. Empty input fails at 0, and end becomes -1, which gives an empty
        /// slice.
        /// </summary>
        public static string GetErrorContext()
        {
            if(ErrorIndex == -1) return Messages2.ct();

            int startIdx = ErrorIndex - 5;
            int endIdx   = ErrorIndex + 15;
            
            if(startIdx < 0) startIdx = 0; 
            if(endIdx >= InputText.Length) endIdx = InputText.Length - 1;

            return InputText.Substring(startIdx, endIdx - startIdx + 1);
        }

        #region ================================================== Private Functions: [Deserialize] ============

        /// <summary>
        /// Expects index on '{' and consumes it, then loops. A comma is skipped, and '}' is
        /// consumed and ends the object. Anything else is read as a string key, a ':' and a value.
        /// Any failure returns null, which ParseValue turns into success = false.
        /// </summary>
        protected static Hashtable ParseObject(char[] jsonArray, ref int index)
        {
            Hashtable table = new Hashtable();

            int    token;

            // {
            ReadToken(jsonArray, ref index);

            bool done = false;
            while(!done)
            {
                token = PeekToken(jsonArray, index);

                // Running out of input, or meeting an unrecognised token before '}', fails the
                // whole object.
                if     (token == WORD_BREAK)    return null;
                else if(token == VALUE_SEPARATOR) ReadToken(jsonArray, ref index);
                else if(token == END_OBJECT)     { ReadToken(jsonArray, ref index); return table; }
                else
                {
                    string name = ParseString(jsonArray, ref index);
                    if(name == null) return null;

                    token = ReadToken(jsonArray, ref index);
                    if(token != NAME_SEPARATOR) return null;

                    bool success = true;
                    object value = ParseValue(jsonArray, ref index, ref success);
                    if(!success) return null;

                    // A repeated key overwrites the earlier value, so the last one wins.
                    table[name] = value;
                }
            }

            return table;
        }

        /// <summary>
        /// Uses the same loop as ParseObject, with ']' as the terminator. Values are kept in input
        /// order, and a JSON null element is stored as a null entry.
        /// </summary>
        protected static ArrayList ParseArray(char[] jsonArray, ref int index)
        {
            ArrayList array = new ArrayList();

            ReadToken(jsonArray, ref index);

            bool done = false;
            while(!done)
            {
                int token = PeekToken(jsonArray, index);

                if(token == WORD_BREAK)      return null;
                else if(token == VALUE_SEPARATOR) ReadToken(jsonArray, ref index);
                else if(token == END_ARRAY)      { ReadToken(jsonArray, ref index); break; }
                else
                {
                    bool success = true;

                    object value = ParseValue(jsonArray, ref index, ref success);
                    if(!success) return null;

                    array.Add(value);
                }
            }

            return array;
        }

        /// <summary>
        /// Peeks so that index stays put, then lets the chosen parser consume the whole token.
        /// Strings, objects and arrays report failure by returning null, so only the literal null
        /// returns null with success still true. Numbers never clear success; bad ones throw
        /// instead.
        /// </summary>
        protected static object ParseValue(char[] jsonArray, ref int index, ref bool success)
        {
            switch(PeekToken(jsonArray, index))
            {
                case QUOTATION_MARK: { object r = ParseString(jsonArray, ref index); if(r == null) success = false; return r; }
                case NUMBER:         return ParseNumber(jsonArray, ref index);
                case BEGIN_OBJECT:   { object r = ParseObject(jsonArray, ref index); if(r == null) success = false; return r; }
                case BEGIN_ARRAY:    { object r = ParseArray(jsonArray, ref index); if(r == null) success = false; return r; }
                // Both literal branches consume the keyword and return a boxed bool built by
                // Boolean.Parse.
                case BOOLEAN:        ReadToken(jsonArray, ref index); return System.Boolean.Parse(Messages2.LD());
                case FALSE:          ReadToken(jsonArray, ref index); return System.Boolean.Parse(Messages2.Ld());
                case NULL:           ReadToken(jsonArray, ref index); return null;
                // End of input, and any character that starts no token, fail here.
                case WORD_BREAK:
                default:             success = false; return null;
            }
        }

        protected static string ParseString(char[] jsonArray, ref int index)
        {
            string s = Messages2.ct();
            
            SkipWhitespace(jsonArray, ref index);

            char c = jsonArray[index++];
            
            bool complete = false;
            while(!complete)
            {
                if(index == jsonArray.Length) break;

                c = jsonArray[index++];
                
                if(c == '"') { complete = true; break; } 
                else if(c == '\\')
                {
                    if(index == jsonArray.Length) break;
                    
                    c = jsonArray[index++];
                    
                    if     (c == '"')  s += '"';
                    else if(c == '\\') s += '\\';
                    else if(c == '/')  s += '/';
                    else if(c == 'b')  s += Convert.ToChar(8);
                    else if(c == 'f')  s += Convert.ToChar(12);
                    else if(c == 'n')  s += '\n';
                    else if(c == 'r')  s += '\r';
                    else if(c == 't')  s += '\t';
                    else if(c == 'u')
                    {
                        int remainingLength = jsonArray.Length - index;
                        if(remainingLength < 4) break;

                        char[] unicodeCharArray = new char[4]; 
                        Array.Copy(jsonArray, index, unicodeCharArray, 0, 4);

                        uint codePoint = UInt32.Parse(new string(unicodeCharArray), System.Globalization.NumberStyles.HexNumber);
                        
                        s += Convert.ToChar(codePoint);
                        
                        index += 4; // skip 4 chars
                    }
                }
                else s += c;
            }

            if(!complete) return null;
            
            return s;
        }

        /// <summary>
        /// Copies the run that FindTokenEnd accepts, moves index just past it and parses it with
        /// the invariant culture. Every JSON number, whole or not, comes back as a double. Example:
        /// a run at positions 4 to 6 gives charLength 3 and sets index to 7.
        /// </summary>
        protected static double ParseNumber(char[] jsonArray, ref int index)
        {
            SkipWhitespace(jsonArray, ref index);

            int lastIndex  = FindTokenEnd(jsonArray, index);
            int charLength = (lastIndex - index) + 1;
            
            char[] numberCharArray = new char[charLength];
            
            Array.Copy(jsonArray, index, numberCharArray, 0, charLength);
            
            index = lastIndex + 1;
            
            return Double.Parse(new string(numberCharArray), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the position of the last character in the unbroken run, starting at index, whose
        /// characters all occur in Messages2.Le(). If the first character is not in it, the result
        /// is index - 1, ParseNumber copies nothing and Double.Parse throws on the empty text.
        /// </summary>
        protected static int FindTokenEnd(char[] jsonArray, int index)
        {
            int lastIndex;

            for(lastIndex = index; lastIndex < jsonArray.Length; lastIndex++) 
                if(Messages2.Le().IndexOf(jsonArray[lastIndex]) == -1) break;
            
            return lastIndex - 1;
        }

        /// <summary>
        /// Moves index past each character found in Messages2.LF(). Stops at the first other
        /// character or at the end of the array.
        /// </summary>
        protected static void SkipWhitespace(char[] jsonArray, ref int index)
        {

            while(index < jsonArray.Length)
            {
                if(Messages2.LF().IndexOf(jsonArray[index]) == -1) break;
                
                index++;
            }
        }

        protected static int PeekToken(char[] jsonArray, int index)
        {
            int saveIndex = index;
            return ReadToken(jsonArray, ref saveIndex);
        }

        /// <summary>
        /// Skips leading characters, classifies one token and advances past it. A keyword advances
        /// by its full length. Every other token, including a quote or the first character of a
        /// number, advances by one. Callers therefore peek at strings and numbers, and let
        /// ParseString or ParseNumber read them from the original index.
        /// </summary>
        protected static int ReadToken(char[] jsonArray, ref int index)
        {
            SkipWhitespace(jsonArray, ref index);

            if(index == jsonArray.Length) return WORD_BREAK;
            
            char c = jsonArray[index];
            index++;
            switch(c)
            {
                case '{': return BEGIN_OBJECT;
                case '}': return END_OBJECT;
                case '[': return BEGIN_ARRAY;
                case ']': return END_ARRAY;
                case ',': return VALUE_SEPARATOR;
                case '"': return QUOTATION_MARK;
                case '-':
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9': return NUMBER;
                case ':': return NAME_SEPARATOR;
            }
            
            // Undoes the advance, so the keyword checks start on this character and an
            // unrecognised one leaves index unchanged.
            --index;

            // Characters left from index. Each keyword test checks it first, so the lookahead
            // stays inside the array.
            int remainingLength = jsonArray.Length - index;

            // false
            if(remainingLength >= 5) 
            {
                if(jsonArray[index]   == 'f' &&
                   jsonArray[index+1] == 'a' &&
                   jsonArray[index+2] == 'l' &&
                   jsonArray[index+3] == 's' &&
                   jsonArray[index+4] == 'e')
                {
                    index += 5;
                    return FALSE;
                }
            }

            // true
            if(remainingLength >= 4)
            {
                if(jsonArray[index]   == 't' &&
                   jsonArray[index+1] == 'r' &&
                   jsonArray[index+2] == 'u' &&
                   jsonArray[index+3] == 'e')
                {
                    index += 4;
                    return BOOLEAN;
                }
            }

            // null
            if(remainingLength >= 4)
            {
                if(jsonArray[index]   == 'n' &&
                   jsonArray[index+1] == 'u' &&
                   jsonArray[index+2] == 'l' &&
                   jsonArray[index+3] == 'l')
                {
                    index += 4;
                    return NULL;
                }
            }

            return WORD_BREAK;
        }

        #endregion // ============================================= Private Functions: [Deserialize] ============



        #region ================================================== Private Functions: [Serialize] ==============

        protected static bool WriteObject(object value, StringBuilder builder)
        {
            if       (value is Hashtable) { return WriteHashtable(value as Hashtable, builder); } 
            else if (value is ArrayList)  { return WriteArray(value as ArrayList,  builder); }

            return false;
        }

        /// <summary>
        /// Writes each entry as key, Messages2.DJ() and value, puts Messages2.Cq() between entries
        /// and Messages2.cR() and cr() around them. Entries follow the Hashtable enumerator, which
        /// does not keep insertion order. The first value that WriteValue rejects returns false at
        /// once; Serialize discards the partial output.
        /// </summary>
        protected static bool WriteHashtable(Hashtable value, StringBuilder builder)
        {
            builder.Append(Messages2.cR());
            IDictionaryEnumerator e = value.GetEnumerator();
            bool first = true;
            while (e.MoveNext())
            {
                string key = e.Key.ToString();
                object val = e.Value;

                if (!first)
                {
                    builder.Append(Messages2.Cq());
                }

                WriteString(key, builder);
                builder.Append(Messages2.DJ());
                if (!WriteValue(val, builder))
                {
                    return false;
                }

                first = false;
            }
            builder.Append(Messages2.cr());

            return true;
        }
                
        /// <summary>
        /// Writes every key and value as a JSON string, never as JSON null. Values must be
        /// non-null, because WriteString calls ToCharArray on them. Always returns true.
        /// </summary>
        protected static bool WriteDictionary(Dictionary<string, string> anObject, StringBuilder builder)
        {
            builder.Append(Messages2.cR());
            bool first = true;
            foreach (KeyValuePair<string, string> val in anObject)
            {
                if (!first)
                {
                    builder.Append(Messages2.Cq());
                }

                WriteString(val.Key, builder);
                builder.Append(Messages2.DJ());
                WriteString(val.Value, builder);

                first = false;
            }
            builder.Append(Messages2.cr());
            return true;
        }

        /// <summary>
        /// Writes elements in index order with Messages2.Cq() between them. Stops with false at the
        /// first unsupported element.
        /// </summary>
        protected static bool WriteArray(ArrayList anArray, StringBuilder builder)
        {
            builder.Append(Messages2.cx());

            bool first = true;
            for (int i = 0; i < anArray.Count; i++) 
            {
                object obj = anArray[i];
                if (!first)
                {
                    builder.Append(Messages2.Cq());
                }

                if(!WriteValue(obj, builder)) 
                    return false;

                first = false;
            }
            builder.Append(Messages2.cY());
                
            return true;
        }

        protected static bool WriteValue(object value, StringBuilder builder)
        {
            if      (value == null)          builder.Append(Messages2.De());
            else if (value.GetType().IsArray) return WriteArray(new ArrayList((ICollection)value), builder);
            else if (value is string)        WriteString((string)value, builder);
            else if (value is Char)           WriteString(Convert.ToString((char)value), builder);
            else if (value is Decimal)        WriteString(Convert.ToString((decimal)value), builder);
            else if (value is Hashtable)      return WriteHashtable((Hashtable)value, builder);
            else if (value is Dictionary<string, string>) { WriteDictionary((Dictionary<string, string>)value, builder); }
            else if (value is ArrayList)      return WriteArray((ArrayList)value, builder);
            else if (value is bool && ((bool)value) == true)        builder.Append(Messages2.Df());
            else if (value is bool && ((bool)value) != true)        builder.Append(Messages2.DF());
            else if (value.GetType().IsPrimitive) WriteNumber(Convert.ToDouble(value), builder);
            else return false;

            return true;
        }

        /// <summary>
        /// Copies printable ASCII 32 to 126 as is and replaces the quote, the backslash and the
        /// five control characters below with Messages2 strings. Any other char is written as
        /// Messages2.DL() plus four hex digits. Example: é is 233, which Convert.ToString turns
        /// into "e9" and PadLeft into "00e9".
        /// </summary>
        protected static void WriteString(string aString, StringBuilder builder)
        {
            builder.Append(Messages2.Co());

            foreach (char c in aString.ToCharArray()) 
            {
                if     (c == '"')  builder.Append(Messages2.Db());
                else if(c == '\\') builder.Append(Messages2.Lf());
                else if(c == '\b') builder.Append(Messages2.LG());
                else if(c == '\f') builder.Append(Messages2.Lg());
                else if(c == '\n') builder.Append(Messages2.p());
                else if(c == '\r') builder.Append(Messages2.Dk());
                else if(c == '\t') builder.Append(Messages2.DK());
                else
                {
                    int codepoint = Convert.ToInt32(c);
                    if((codepoint >= 32) && (codepoint <= 126))
                    {
                        builder.Append(c);
                    }
                    else
                    {
                        builder.Append(Messages2.DL() + Convert.ToString(codepoint, 16).PadLeft(4, '0')); 
                    }
                }
            }

            builder.Append(Messages2.Co());
        }

        /// <summary>
        /// The invariant culture keeps '.' as the separator, so 0.5 is written as 0.5 even where
        /// the device locale uses a comma.
        /// </summary>
        protected static void WriteNumber(double number, StringBuilder builder)
        {
            builder.Append(Convert.ToString(number, CultureInfo.InvariantCulture));
        }

        #endregion // ============================================= Private Functions: [Serialize] ===============
    }

    /// <summary>
    /// The parse helpers return null on failure, and also when the top-level value is of the other
    /// kind; ParseJsonObject("[1]") gives null.
    /// </summary>
    public static class JsonExtensions2
    {
        public static string ToJson(this Hashtable table)
        {
            return JsonCodec.Serialize(table);
        }

        public static string ToJsonDictionary(this Dictionary<string, string> table)
        {
            return JsonCodec.Serialize(table);
        }

        public static ArrayList ParseJsonArray(this string jsonString)
        {
            return JsonCodec.Parse(jsonString) as ArrayList;
        }

        public static Hashtable ParseJsonObject(this string jsonString)
        {
            return JsonCodec.Parse(jsonString) as Hashtable;
        }
    }
}
