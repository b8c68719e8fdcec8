using System;

namespace Algorithms
{
    /// <summary>
    /// Token.
    /// </summary>
    internal sealed class Token
    {
        /// <summary>
        /// The tokenizer reuses one Token and overwrites the kind on every Advance.
        /// </summary>
        private TokenKind type;
        /// <summary>
        /// Only meaningful for Number; other kinds leave the last number in place.
        /// </summary>
        private int intValue;

        /// <summary>
        /// Gets the kind.
        /// </summary>
        public TokenKind GetKind() { return type; }

        /// <summary>
        /// Sets the kind.
        /// </summary>
        public void SetKind(TokenKind value) { type = value; }

        /// <summary>
        /// Gets the int value.
        /// </summary>
        public int GetValue() { return intValue; }

        /// <summary>
        /// Sets the int value.
        /// </summary>
        public void SetValue(int value) { intValue = value; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Token"/> class.
        /// </summary>
        public Token() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Token"/> class.
        /// </summary>
        /// <param name="tp">Tp.</param>
        public Token(Token tp)
        {
            // Copies both fields so a caller can keep a token after the tokenizer overwrites its
            // shared one; a null argument throws.
            this.type = tp.type;
            this.intValue = tp.intValue;
        }

        /// <summary>
        /// Providing information.
        /// </summary>
        /// <returns>The string.</returns>
        public override String ToString()
        {
            // Prints the kind name and value, for example "Number 42", or "Colon 42" when an older
            // number remains.
            return String.Format("{0} {1}", GetKind(), GetValue());
        }

        /// <summary>
        /// Token kind.
        /// </summary>
        public enum TokenKind : int
        {
            /// <summary>
            /// No known token.
            /// </summary>
            None = 0,
            /// <summary>
            /// End of the input.
            /// </summary>
            EndOfInput = 1,
            /// <summary>
            /// Integer number.
            /// </summary>
            Number = 2,
            /// <summary>
            /// The identifier n.
            /// </summary>
            IdentifierN = 3,
            /// <summary>
            /// Identifier of six characters.
            /// </summary>
            IdentifierSix = 4,
            /// <summary>
            /// Identifier of nine characters.
            /// </summary>
            IdentifierEight = 5,
            /// <summary>
            /// The equal operator.
            /// </summary>
            Equal = 6,
            /// <summary>
            /// The assign operator.
            /// </summary>
            Assign = 7,
            /// <summary>
            /// The greater operator.
            /// </summary>
            Greater = 8,
            /// <summary>
            /// The greater or equal operator.
            /// </summary>
            GreaterOrEqual = 9,
            /// <summary>
            /// The less operator.
            /// </summary>
            Less = 10,
            /// <summary>
            /// The less or equal operator.
            /// </summary>
            LessOrEqual = 11,
            /// <summary>
            /// The percent operator.
            /// </summary>
            Percent = 12,
            /// <summary>
            /// The not equal operator.
            /// </summary>
            NotEqual = 13,
            /// <summary>
            /// The and operator.
            /// </summary>
            And = 14,
            /// <summary>
            /// The or operator.
            /// </summary>
            Or = 15,
            /// <summary>
            /// The question mark.
            /// </summary>
            Question = 16,
            /// <summary>
            /// The colon.
            /// </summary>
            Colon = 17,
            /// <summary>
            /// The semicolon.
            /// </summary>
            Semicolon = 18,
            /// <summary>
            /// The open parenthesis.
            /// </summary>
            OpenParen = 19,
            /// <summary>
            /// The close parenthesis.
            /// </summary>
            CloseParen = 20,
        }
    }
}
