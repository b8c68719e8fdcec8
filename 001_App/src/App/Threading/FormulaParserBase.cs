using System.Collections.Generic;
using App.Core;

namespace App.Threading
{
    /// <summary>
    /// Turns formula text into tokens (Tokenize), operator tokens into instructions (Compile), and
    /// a token list into postfix order for FormulaEvaluatorBase.
    /// </summary>
    public abstract class FormulaParserBase
    {
        /// <summary>
        /// Precedence of the tokens FormulaCompiler classifies by character: '?' binds tighter
        /// than ':', so "c ? a : b" becomes c a ? b :.
        /// </summary>
        private const int QuestionPrecedence = 3;
        private const int ColonPrecedence = 2;

        /// <summary>
        /// The precedence Tokenize gives a leading sign; operators with it take one operand.
        /// </summary>
        public const int PrefixPrecedence = 16;

        public abstract List<FormulaToken> Tokenize(string s);

        public abstract Instruction Compile(FormulaToken t);

        /// <summary>
        /// Shunting-yard: operands keep their order and operators follow their operands. A
        /// Function token stands for its own opening bracket and is emitted after its arguments,
        /// with their number in Arguments. Unbalanced brackets throw ParseException.
        /// </summary>
        public List<FormulaToken> ToPostfix(List<FormulaToken> tokens)
        {
            List<FormulaToken> output = new List<FormulaToken>();
            Stack<FormulaToken> stack = new Stack<FormulaToken>();
            FormulaToken previous = null;
            foreach (FormulaToken token in tokens)
            {
                switch (((IToken)token).a())
                {
                    case TokenKind.Function:
                        token.Arguments = 0;
                        stack.Push(token);
                        break;
                    case TokenKind.GroupOpen:
                        stack.Push(token);
                        break;
                    case TokenKind.Separator:
                        this.PopToGroup(stack, output);
                        if (0 == stack.Count)
                        {
                            throw new ParseException(((IToken)token).A());
                        }
                        this.CountArgument(stack.Peek(), previous);
                        break;
                    case TokenKind.GroupClose:
                        this.PopToGroup(stack, output);
                        if (0 == stack.Count)
                        {
                            throw new ParseException(((IToken)token).A());
                        }
                        FormulaToken open = stack.Pop();
                        if (TokenKind.Function == ((IToken)open).a())
                        {
                            this.CountArgument(open, previous);
                            output.Add(open);
                        }
                        break;
                    default:
                        if (token.A() || this.IsConditional(token))
                        {
                            this.PushOperator(token, stack, output);
                        }
                        else
                        {
                            output.Add(token);
                        }
                        break;
                }
                previous = token;
            }
            while (0 < stack.Count)
            {
                FormulaToken rest = stack.Pop();
                TokenKind kind = ((IToken)rest).a();
                if (TokenKind.GroupOpen == kind || TokenKind.Function == kind)
                {
                    throw new ParseException(((IToken)rest).A());
                }
                output.Add(rest);
            }
            return output;
        }

        public int Precedence(FormulaToken token)
        {
            switch (((IToken)token).a())
            {
                case TokenKind.Question:
                    return QuestionPrecedence;
                case TokenKind.Colon:
                    return ColonPrecedence;
                default:
                    return token.b();
            }
        }

        private bool IsConditional(FormulaToken token)
        {
            TokenKind kind = ((IToken)token).a();
            return TokenKind.Question == kind || TokenKind.Colon == kind;
        }

        private bool IsRightAssociative(FormulaToken token)
        {
            return LoadState.Loaded == token.Associativity || this.IsConditional(token) || PrefixPrecedence == token.b();
        }

        private void PushOperator(FormulaToken token, Stack<FormulaToken> stack, List<FormulaToken> output)
        {
            int precedence = this.Precedence(token);
            // A prefix operator never pops: its operand has not been read yet.
            while (PrefixPrecedence != precedence && 0 < stack.Count)
            {
                FormulaToken top = stack.Peek();
                if (!top.A() && !this.IsConditional(top))
                {
                    break;
                }
                int topPrecedence = this.Precedence(top);
                if (topPrecedence < precedence || (topPrecedence == precedence && this.IsRightAssociative(token)))
                {
                    break;
                }
                output.Add(stack.Pop());
            }
            stack.Push(token);
        }

        private void PopToGroup(Stack<FormulaToken> stack, List<FormulaToken> output)
        {
            while (0 < stack.Count)
            {
                TokenKind kind = ((IToken)stack.Peek()).a();
                if (TokenKind.GroupOpen == kind || TokenKind.Function == kind)
                {
                    return;
                }
                output.Add(stack.Pop());
            }
        }

        /// <summary>
        /// An argument counts when something was read since the function's bracket or the last
        /// separator, so f() has none.
        /// </summary>
        private void CountArgument(FormulaToken group, FormulaToken previous)
        {
            if (TokenKind.Function != ((IToken)group).a() || previous == group)
            {
                return;
            }
            TokenKind kind = null == previous ? TokenKind.Separator : ((IToken)previous).a();
            if (TokenKind.Separator != kind)
            {
                group.Arguments++;
            }
        }
    }
}
