using App.Core;

namespace App.Threading
{
    /// <summary>
    /// One piece of a formula as FormulaCompiler.Tokenize reads it. Besides text and kind it
    /// holds the number value, the operator precedence and associativity (Loading is left,
    /// Loaded is right), and the property flag that Compile turns into a negated comparison.
    /// </summary>
    public class FormulaToken : IToken
    {
        private string text;
        private TokenKind kind;
        private bool member;
        private string qualifier;
        private double value;
        private int precedence;
        private LoadState associativity;
        private bool property;

        public FormulaToken(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// Number of arguments of a Function token, counted by FormulaParserBase.ToPostfix.
        /// </summary>
        public int Arguments { get; set; }

        public bool IsMember { get { return this.member; } }

        /// <summary>
        /// The part before the last dot of a dotted name, or Messages2.ct() when that part is
        /// shorter than two characters.
        /// </summary>
        public string Qualifier { get { return this.qualifier; } }

        public double Value { get { return this.value; } }

        public LoadState Associativity { get { return this.associativity; } }

        /// <summary>
        /// True for an operator: a keyword, or a keyword made unary.
        /// </summary>
        public bool A()
        {
            return TokenKind.Keyword == this.kind || TokenKind.Unary == this.kind;
        }

        public bool a()
        {
            return this.property;
        }

        public void A(bool property)
        {
            this.property = property;
        }

        public int b()
        {
            return this.precedence;
        }

        public void A(int precedence)
        {
            this.precedence = precedence;
        }

        public void A(double value)
        {
            this.value = value;
        }

        public void A(LoadState associativity)
        {
            this.associativity = associativity;
        }

        public void A(string qualifier)
        {
            this.qualifier = qualifier;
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
