using App.Core;

namespace App.Threading
{
    /// <summary>
    /// An operator token compiled by FormulaCompiler.Compile: its family, its operator and, for a
    /// comparison on a property, the negation flag set by c().
    /// </summary>
    public class Instruction : IToken
    {
        private string text;
        private TokenKind kind;
        private bool member;
        private InstructionKind family;
        private OperatorToken code;
        private bool negated;

        public Instruction(FormulaToken token)
        {
            this.text = ((IToken)token).A();
            this.kind = ((IToken)token).a();
            this.member = token.IsMember;
        }

        public bool IsMember { get { return this.member; } }

        public InstructionKind Family { get { return this.family; } }

        public OperatorToken Code { get { return this.code; } }

        public bool Negated { get { return this.negated; } }

        public void A(InstructionKind family)
        {
            this.family = family;
        }

        public void A(OperatorToken code)
        {
            this.code = code;
        }

        /// <summary>
        /// Marks the comparison as negated.
        /// </summary>
        public void c()
        {
            this.negated = true;
        }

        public void A(string text)
        {
            this.text = text;
        }

        string IToken.A()
        {
            return this.text;
        }

        void IToken.A(string text)
        {
            this.text = text;
        }

        TokenKind IToken.a()
        {
            return this.kind;
        }

        void IToken.A(TokenKind kind)
        {
            this.kind = kind;
        }

        void IToken.A(bool member)
        {
            this.member = member;
        }
    }
}
