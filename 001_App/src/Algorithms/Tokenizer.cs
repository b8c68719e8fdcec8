/*
 * Splits an expression string into tokens on demand, one at a time. The constructor reads the
 * first token. Each Advance then overwrites the single shared Token that GetToken returns with the
 * next kind and, for numbers, the value, so a caller must read or copy the token before advancing
 * again. For example, "n%10==1" yields IdentifierN, Percent, Number 10, Equal and Number 1, then
 * EndOfInput on every further call.
 */
using System;

namespace Algorithms
{
    /// <summary>
    /// Expression tokenizer.
    /// </summary>
    internal sealed class Tokenizer
    {
        private string text;
        private int textPos;
        /// <summary>
        /// One instance is reused for every token. Only numbers set its value, so every other kind
        /// keeps the value of the last number read.
        /// </summary>
        private Token m_tkn;

        /// <summary>
        /// Initializes a new instance of the <see cref="Tokenizer"/> class.
        /// </summary>
        /// <param name="text">Text.</param>
        public Tokenizer(string text)
        {
            this.text = text;
            m_tkn = new Token();
            // Loads the first token, so GetToken is meaningful before any Advance call.
            Advance();
        }

        /// <summary>
        /// Gets the token.
        /// </summary>
        /// <returns>The token.</returns>
        public Token GetToken()
        {
            return m_tkn;
        }

        /// <summary>
        /// Reads the next token.
        /// </summary>
        /// <returns><c>false</c> if the text at the current position is not a known token, <c>true</c> otherwise.</returns>
        public bool Advance()
        {
            Token.TokenKind t = Token.TokenKind.None;
            // Only the space character is skipped. Tabs and newlines reach the checks below and
            // yield None.
            while (textPos < text.Length && text[textPos] == ' ')
            {
                textPos++;
            }

            // A NUL character ends input just as the end of the string does, so any text after it
            // is never read.
            if (textPos >= text.Length || text[textPos] == '\0')
            {
                t = Token.TokenKind.EndOfInput;
            }
            else
            {
                int tokenPos, tokenLength;
             
                if (Char.IsDigit(text[textPos]))
                {
                    // Digits are accumulated in base 10. For "42" the value goes 4, then 4*10+2 =
                    // 42.
                    int value = text[textPos++] - '0';
                    while (textPos < text.Length && Char.IsDigit(text[textPos]))
                    {
                        value = value * 10 + (text[textPos++] - '0');
                    }
                    m_tkn.SetValue(value);
                    t = Token.TokenKind.Number;
                } 
                else if (Char.IsLetter(text[textPos]) || text[textPos] == '_')
                {
                    // An identifier is a letter or underscore followed by letters or digits; the
                    // whole run is consumed even when it matches no known name, leaving the kind
                    // None.
                    tokenPos = textPos++;
                    while (textPos < text.Length && Char.IsLetterOrDigit(text[textPos]))
                    {
                        textPos++;
                    }
                    tokenLength = textPos - tokenPos;
                    // Only three exact, case-sensitive spellings get a kind: "n", "_FAILS" of
                    // length 6 and "_TOLERATE" of length 9. Runs such as "n2" or "N" are consumed
                    // but stay None.
                    if (tokenLength == 1 && text[tokenPos] == 'n')
                    {
                        t = Token.TokenKind.IdentifierN;
                    }
                    else if (tokenLength == 6 && 
                        text.Substring(tokenPos, tokenLength) == "_FAILS")
                    {
                        t = Token.TokenKind.IdentifierSix;
                    }
                    else if (tokenLength == 9 && 
                        text.Substring(tokenPos, tokenLength) == "_TOLERATE")
                    {
                        t = Token.TokenKind.IdentifierEight;
                    }
                } 
                else if (text[textPos] == '=')
                {
                    // Longest match wins: a following '=' turns "=" into "==", and ">=" and "<="
                    // below work the same way.
                    t = Token.TokenKind.Assign;
                    textPos++;
                    if (textPos < text.Length && text[textPos] == '=')
                    {
                        textPos++;
                        t = Token.TokenKind.Equal;
                    }
                } 
                else if (text[textPos] == '>')
                {
                    t = Token.TokenKind.Greater;
                    textPos++;
                    if (textPos < text.Length && text[textPos] == '=')
                    {
                        textPos++;
                        t = Token.TokenKind.GreaterOrEqual;
                    }
                } 
                else if (text[textPos] == '<')
                {
                    t = Token.TokenKind.Less;
                    textPos++;
                    if (textPos < text.Length && text[textPos] == '=')
                    {
                        textPos++;
                        t = Token.TokenKind.LessOrEqual;
                    }
                }
                else if (text[textPos] == '%')
                {
                    textPos++;
                    t = Token.TokenKind.Percent;
                }
                else if (textPos + 1 < text.Length && text[textPos] == '!' && text[textPos + 1] == '=')
                {
                    // Two-character operators need both characters present, so a lone '!', '&' or
                    // '|' falls through every branch.
                    textPos += 2;
                    t = Token.TokenKind.NotEqual;
                }
                else if (textPos + 1 < text.Length && text[textPos] == '&' && text[textPos + 1] == '&')
                {
                    textPos += 2;
                    t = Token.TokenKind.And;
                }
                else if (textPos + 1 < text.Length && text[textPos] == '|' && text[textPos + 1] == '|')
                {
                    textPos += 2;
                    t = Token.TokenKind.Or;
                } 
                else if (text[textPos] == '?')
                {
                    textPos++;
                    t = Token.TokenKind.Question;
                }
                else if (text[textPos] == ':')
                {
                    textPos++;
                    t = Token.TokenKind.Colon;
                }
                else if (text[textPos] == ';')
                {
                    textPos++;
                    t = Token.TokenKind.Semicolon;
                }
                else if (text[textPos] == '(')
                {
                    textPos++;
                    t = Token.TokenKind.OpenParen;
                }
                else if (text[textPos] == ')')
                {
                    textPos++;
                    t = Token.TokenKind.CloseParen;
                }
            }
            // For a character no branch matches, such as '+' or a lone '!', textPos does not move.
            // The kind is None, and every later Advance stops at the same spot.
            m_tkn.SetKind(t);
            // Returns false only for None, which includes an unknown identifier whose characters
            // were consumed.
            return t != Token.TokenKind.None;
        }
    }
}
