namespace App.Threading
{
    /// <summary>
    /// Text and kind of a formula token. A() reads the text and a() the kind.
    /// </summary>
    public interface IToken
    {
        string A();
        void A(string text);
        TokenKind a();
        void A(TokenKind kind);
        /// <summary>
        /// Set for a dotted name, whose text is then only the part after the last dot.
        /// </summary>
        void A(bool member);
    }
}
