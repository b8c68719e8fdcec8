namespace App.Threading
{
    /// <summary>
    /// What a formula token is. A new token starts as Identifier; FormulaCompiler.Classify and
    /// Tokenize set the rest.
    /// </summary>
    public enum TokenKind
    {
        Identifier = 0,
        Number = 1,
        Keyword = 2,
        Function = 3,
        Unary = 4,
        Separator = 5,
        Colon = 6,
        Question = 7,
        GroupOpen = 8,
        GroupClose = 9,
        StringLiteral = 10,
        HexString = 11,
        UnicodeString = 12
    }
}
