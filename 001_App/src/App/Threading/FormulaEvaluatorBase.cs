using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using App.Core;

namespace App.Threading
{
    /// <summary>
    /// Evaluates formula text with a FormulaParserBase. Names are looked up through
    /// TranslateValue; a value that reads as a number counts as one, any other stays text. Numbers
    /// are double, comparisons and logic give 1 or 0, and '+' joins text when either side is not
    /// a number. Functions are the System.Math methods of the same name taking doubles.
    /// Assignments are not supported and throw ParseException.
    /// </summary>
    public abstract class FormulaEvaluatorBase
    {
        /// <summary>
        /// The pending "condition ? value" half of a conditional, completed by ':'.
        /// </summary>
        private sealed class Choice
        {
            public object Condition;
            public object WhenTrue;
        }

        /// <summary>
        /// The value text for a name used in a formula.
        /// </summary>
        protected abstract string TranslateValue(string name);

        /// <summary>
        /// Returns the result as text, numbers in the invariant culture. Malformed text throws.
        /// </summary>
        protected string Evaluate(FormulaParserBase parser, string expression)
        {
            Stack<object> values = new Stack<object>();
            foreach (FormulaToken token in parser.ToPostfix(parser.Tokenize(expression)))
            {
                switch (((IToken)token).a())
                {
                    case TokenKind.Number:
                        values.Push(double.IsNaN(token.Value) ? ReadValue(((IToken)token).A()) : token.Value);
                        break;
                    case TokenKind.StringLiteral:
                    case TokenKind.HexString:
                    case TokenKind.UnicodeString:
                        values.Push(((IToken)token).A());
                        break;
                    case TokenKind.Identifier:
                        values.Push(ReadValue(this.TranslateValue(this.NameOf(token))));
                        break;
                    case TokenKind.Function:
                        values.Push(this.Call(((IToken)token).A(), Pop(values, token.Arguments)));
                        break;
                    case TokenKind.Question:
                        object[] pair = Pop(values, 2);
                        values.Push(new Choice { Condition = pair[0], WhenTrue = pair[1] });
                        break;
                    case TokenKind.Colon:
                        object[] branches = Pop(values, 2);
                        Choice choice = branches[0] as Choice;
                        if (null == choice)
                        {
                            throw new ParseException(((IToken)token).A());
                        }
                        values.Push(IsTrue(choice.Condition) ? choice.WhenTrue : branches[1]);
                        break;
                    default:
                        Instruction instruction = parser.Compile(token);
                        if (FormulaParserBase.PrefixPrecedence == token.b())
                        {
                            values.Push(Prefix(instruction, Pop(values, 1)[0]));
                        }
                        else
                        {
                            object[] operands = Pop(values, 2);
                            values.Push(Apply(instruction, operands[0], operands[1]));
                        }
                        break;
                }
            }
            if (1 != values.Count)
            {
                throw new ParseException(expression);
            }
            object result = values.Pop();
            return result is double ? ((double)result).ToString(CultureInfo.InvariantCulture) : Convert.ToString(result, CultureInfo.InvariantCulture);
        }

        private string NameOf(FormulaToken token)
        {
            string text = ((IToken)token).A();
            if (!token.IsMember || null == token.Qualifier || Text2.Messages2.ct() == token.Qualifier)
            {
                return text;
            }
            return token.Qualifier + "." + text;
        }

        private static object ReadValue(string text)
        {
            double number;
            if (null != text && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return number;
            }
            return text;
        }

        private static object[] Pop(Stack<object> values, int count)
        {
            if (values.Count < count)
            {
                throw new ParseException(count.ToString(CultureInfo.InvariantCulture));
            }
            object[] operands = new object[count];
            for (int i = count - 1; i >= 0; i--)
            {
                operands[i] = values.Pop();
            }
            return operands;
        }

        private static double Number(object value)
        {
            if (value is double)
            {
                return (double)value;
            }
            throw new ParseException(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        private static bool IsTrue(object value)
        {
            return value is double ? 0.0 != (double)value : !string.IsNullOrEmpty(value as string);
        }

        private static double Flag(bool value)
        {
            return value ? 1.0 : 0.0;
        }

        private object Call(string name, object[] arguments)
        {
            Type[] types = new Type[arguments.Length];
            object[] numbers = new object[arguments.Length];
            for (int i = 0; i < arguments.Length; i++)
            {
                types[i] = typeof(double);
                numbers[i] = Number(arguments[i]);
            }
            MethodInfo method = null;
            foreach (MethodInfo candidate in typeof(Math).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (string.Equals(candidate.Name, name, StringComparison.OrdinalIgnoreCase) && candidate.ReturnType == typeof(double) && SameParameters(candidate, types))
                {
                    method = candidate;
                    break;
                }
            }
            if (null == method)
            {
                throw new ParseException(name);
            }
            return (double)method.Invoke(null, numbers);
        }

        private static bool SameParameters(MethodInfo method, Type[] types)
        {
            ParameterInfo[] parameters = method.GetParameters();
            if (parameters.Length != types.Length)
            {
                return false;
            }
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i].ParameterType != types[i])
                {
                    return false;
                }
            }
            return true;
        }

        private static object Prefix(Instruction instruction, object operand)
        {
            switch (instruction.Code)
            {
                case OperatorToken.Plus:
                    return Number(operand);
                case OperatorToken.Minus:
                    return -Number(operand);
                case OperatorToken.Not:
                case OperatorToken.Exclamation:
                    return Flag(!IsTrue(operand));
                default:
                    throw new ParseException(((IToken)instruction).A());
            }
        }

        private static object Apply(Instruction instruction, object left, object right)
        {
            switch (instruction.Family)
            {
                case InstructionKind.Arithmetic:
                    if (OperatorToken.Plus == instruction.Code && !(left is double && right is double))
                    {
                        return Convert.ToString(left, CultureInfo.InvariantCulture) + Convert.ToString(right, CultureInfo.InvariantCulture);
                    }
                    return Arithmetic(instruction, Number(left), Number(right));
                case InstructionKind.Comparison:
                    bool result = Compare(instruction, left, right);
                    return Flag(instruction.Negated ? !result : result);
                case InstructionKind.Logical:
                    if (OperatorToken.BrokenBar == instruction.Code)
                    {
                        return Flag(IsTrue(left) && IsTrue(right));
                    }
                    if (OperatorToken.Extended252 == instruction.Code)
                    {
                        return Flag(IsTrue(left) || IsTrue(right));
                    }
                    break;
                case InstructionKind.Bitwise:
                    long a = (long)Number(left);
                    long b = (long)Number(right);
                    switch (instruction.Code)
                    {
                        case OperatorToken.Ampersand:
                            return (double)(a & b);
                        case OperatorToken.Pipe:
                            return (double)(a | b);
                        case OperatorToken.Caret:
                            return (double)(a ^ b);
                    }
                    break;
            }
            throw new ParseException(((IToken)instruction).A());
        }

        private static object Arithmetic(Instruction instruction, double left, double right)
        {
            switch (instruction.Code)
            {
                case OperatorToken.Plus:
                    return left + right;
                case OperatorToken.Minus:
                    return left - right;
                case OperatorToken.Asterisk:
                    return left * right;
                case OperatorToken.Slash:
                    return left / right;
                case OperatorToken.Percent:
                    return left % right;
                case OperatorToken.Power:
                    return Math.Pow(left, right);
                case OperatorToken.FloorDivide:
                    return Math.Floor(left / right);
                default:
                    throw new ParseException(((IToken)instruction).A());
            }
        }

        /// <summary>
        /// Two numbers compare by value; anything else compares as text, ordinally.
        /// </summary>
        private static bool Compare(Instruction instruction, object left, object right)
        {
            int order = left is double && right is double
                ? ((double)left).CompareTo((double)right)
                : string.CompareOrdinal(Convert.ToString(left, CultureInfo.InvariantCulture), Convert.ToString(right, CultureInfo.InvariantCulture));
            switch (instruction.Code)
            {
                case OperatorToken.Equals:
                    return 0 == order;
                case OperatorToken.Exclamation:
                    return 0 != order;
                case OperatorToken.LessThan:
                    return order < 0;
                case OperatorToken.GreaterThan:
                    return order > 0;
                case OperatorToken.LessOrEqual:
                    return order <= 0;
                case OperatorToken.GreaterOrEqual:
                    return order >= 0;
                default:
                    throw new ParseException(((IToken)instruction).A());
            }
        }
    }
}
