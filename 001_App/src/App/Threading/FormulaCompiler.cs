#pragma warning disable 1591
using System;
using App.Core;
using Text2;
namespace App.Threading {
	public class FormulaCompiler : FormulaParserBase {
		private const int UNARY = 1;
		private static FormulaCompiler _inst;
		public static FormulaCompiler Instance(){
			return _inst??(_inst=new FormulaCompiler());
		}
		private readonly string[] _keywords=new string[]{
			Messages2.Jo(),
			Messages2.Cy(),
			Messages2.Cz(),
			Messages2.Cw(),
			Messages2.DJ(),
			Messages2.Jd(),
			Messages2.Sw(),
			Messages2.SX(),
			Messages2.Ln(),
			Messages2.Sq(),
			Messages2.Sx(),
			Messages2.SY(),
			Messages2.Sy(),
			Messages2.SZ(),
			Messages2.Sz(),
			Messages2.sA(),
			Messages2.sa(),
			Messages2.sB(),
			Messages2.sb(),
			Messages2.sC(),
			Messages2.sc(),
			Messages2.sD(),
			Messages2.CW(),
			Messages2.Dh(),
			Messages2.ca(),
			Messages2.jx(),
			Messages2.sd(),
			Messages2.sE(),
			Messages2.se(),
			Messages2.sF(),
			Messages2.sf(),
			Messages2.sG(),
			Messages2.sg(),
			Messages2.sH(),
			Messages2.sh(),
			Messages2.sI()
		};
		/// <summary>
		/// Parallel to _keywords: index i holds the precedence of _keywords[i], and both have 36
		/// entries. A new keyword needs its precedence inserted at the same index. 16 is the value
		/// Tokenize gives to a leading sign.
		/// </summary>
		private readonly int[] _precedence=new int[]{0,0,0,16,2,3,4,4,5,5,5,6,6,6,6,6,6,6,6,6,6,6,7,7,8,8,8,8,9,1,1,1,1,1,1,1};
		private readonly string[] _arithmetic=new string[]{
			Messages2.CW(),
			Messages2.Dh(),
			Messages2.ca(),
			Messages2.jx(),
			Messages2.sd(),
			Messages2.sE(),
			Messages2.se()
		};
		private readonly string[] _comparison=new string[]{
			Messages2.SY(),
			Messages2.Sy(),
			Messages2.si(),
			Messages2.SZ(),
			Messages2.Sz(),
			Messages2.sA(),
			Messages2.sa(),
			Messages2.sB(),
			Messages2.sb(),
			Messages2.sC(),
			Messages2.sc(),
			Messages2.sD()
		};
		private readonly string[] _logical=new string[]{
			Messages2.SX(),
			Messages2.Sw()
		};
		private readonly string[] _bitwise=new string[]{
			Messages2.Sx(),
			Messages2.Ln(),
			Messages2.Sq()
		};
		private readonly string[] _conditional=new string[]{
			Messages2.Jd(),
			Messages2.DJ()
		};
		private readonly string[] _assignment=new string[]{
			Messages2.sF(),
			Messages2.sf(),
			Messages2.sG(),
			Messages2.sg(),
			Messages2.sH(),
			Messages2.sh(),
			Messages2.sI()
		};
		private FormulaCompiler() {
		}
		public override System.Collections.Generic.List<FormulaToken> Tokenize(string s) {
			System.Collections.Generic.List<FormulaToken> list=new System.Collections.Generic.List<FormulaToken>();
			System.Collections.Generic.List<string> rawtokens = this.Split(s);
			FormulaToken fortoken=null;
			bool add = true;
			string parablock=string.Empty;
			bool isProperty = false;
			for (int i = 0; i<rawtokens.Count; i++) {
				// Pieces that are blank after trimming are skipped, so they never become tokens or
				// affect fortoken.
				string t = rawtokens[i].Trim();
				if (t.Length > 0) {
					if (t[0]=='\''||t[0]=='"') {
						if (t.Length>3) {
							if (t[0]=='"') {
								t = t.Replace(Messages2.sJ(),Messages2.Co());
							}else{
								t = t.Replace(Messages2.sj(),Messages2.Cx());
							}
						}
					}
					// A lone character from sK not followed by Cy is dropped, and the next token
					// is marked as a property. Followed by Cy, it becomes Cw. As the last piece it
					// is kept unchanged.
					if (t.Length == 1) {
						if (Messages2.sK().IndexOf(t[0])>=0) {
							if (i+1<rawtokens.Count) {
								if (rawtokens[i+1]!=Messages2.Cy()) {
									isProperty = true;
									continue;
								}else{
									t = Messages2.Cw();
								}
							}
						}
					}else if (t==Messages2.sD()) {//property
						isProperty = true;
						t = Messages2.SY();
					}
					FormulaToken token = new FormulaToken(parablock+t);
					parablock = string.Empty;
					this.Classify(token,isProperty);
					isProperty=false;
					if (token.A()) {
						if (t==Messages2.CW()||t==Messages2.Dh()) {
							// A sign counts as unary (precedence 16) at the start, after an
							// operator, after Cy, or after a colon or question mark.
							if (fortoken==null||fortoken.A()||((IToken)fortoken).A()==Messages2.Cy()||((IToken)fortoken).a()==TokenKind.Colon||((IToken)fortoken).a()==TokenKind.Question) {
								token.A(16);
							}else if (fortoken==null||(((IToken)fortoken).a()==TokenKind.Function||((IToken)fortoken).a()==TokenKind.Separator)) {
								// After a function or separator, the sign is not emitted itself;
								// parablock prefixes it onto the next piece's text.
								add = false;
								parablock=t;
							}
						}
					}
					if (((IToken)token).A()==Messages2.Cy()) {
						((IToken)token).A(TokenKind.GroupOpen);
						// An identifier starting with a letter, or equal to sk, followed by Cy
						// becomes a Function. The group-open token itself is then not added to the
						// list.
						if (fortoken!=null&&((IToken)fortoken).a()==TokenKind.Identifier) {
							if (char.IsLetter(((IToken)fortoken).A(),0)||((IToken)fortoken).A()==Messages2.sk()){
								((IToken)fortoken).A(TokenKind.Function);
								add = false;
							}
						}
					}
					if (((IToken)token).A()==Messages2.Cz()) {
						((IToken)token).A(TokenKind.GroupClose);
					}
					if (add) {
						list.Add(token);
						// fortoken is always the last token actually added, so skipped tokens
						// never drive the sign rules above.
						fortoken=token;
					}
					add = true;
				}
			}
			return list;
		}
		private System.Collections.Generic.List<string> Split(string s) {
			System.Collections.Generic.List<string> list=new System.Collections.Generic.List<string>();
			int length = s.Length;
			int start=0;
			// splitNext means the previous character was an operator, so the current character
			// starts a new piece. It has no effect inside quotes.
			bool splitNext=false;
			bool inQuote=false;
			char quote=' ';
			for (int i = 0; i<length; i++) {
				char c=s[i];
				char next=c;
				if (!inQuote) {
					if (splitNext) {
						list.Add(s.Substring(start,i-start));
						start=i;
					}
				}
				splitNext=false;
				switch(c){
				case '#':
				case '$':
				case '.':
				case '0':
				case '1':
				case '2':
				case '3':
				case '4':
				case '5':
				case '6':
				case '7':
				case '8':
				case '9':
				case ';':
				// These characters, like letters, extend the current piece, so numbers, dots and
				// '#'/'$' stay inside identifiers.
				case ']':{
					break;
				}
				case '%':
				case '*':
				case '+':
				case '-':
				case '/':
				case '<':
				case '=':
				case '>':{
					if (!inQuote) {
						if (i>start) {
							list.Add(s.Substring(start,i-start));
						}
						start=i;
						splitNext=true;
						if (i+1<length) {
							next=s[i+1];
							// <<, >>, // and ** are each kept as one piece, and a following '=' is
							// absorbed too, e.g. "x**=2" splits into "x", "**=", "2".
							if (c=='<'&&next=='<'||c=='>'&&next=='>') {
								i++;
							}else if (c=='/'&&next==c) {
								i++;
							}else if (c=='*'&&c==next) {
								i++;
							}
							if (i+1<length) {
								next=s[i + 1];
							}
							if (next=='=') {
								i++;
							}
						}
					}
					break;
				}
				case '!':
				case '(':
				case ')':
				case ',':
				case ':':
				case '?':
				case '\\':
				case '^':{
					if (!inQuote) {
						if (i>start) {
							list.Add(s.Substring(start,i-start));
						}
						start=i;
						// ":=" is kept as one piece.
						if (c==':' && i+1<length) {
							next=s[i+1];
							if (next=='=') {
								i++;
							}
						}
						splitNext=true;
					}
					break;
				}
				case '&':
				case '|':{
					if (!inQuote) {
						if (i>start) {
							list.Add(s.Substring(start,i-start));
						}
						start=i;
						splitNext=true;
						if (i+1<length) {
							next=s[i+1];
							// "&&" and "||" are kept as one piece, while a single & or | stands
							// alone.
							if (c==next) {
								i++;
							}
						}
					}
					break;
				}
				case '"':
				case '\'':{
					if (inQuote) {
						if (c==quote) {
							if(i+1<length){
								next=s[i+1];
								// Inside quoted text a doubled quote character is an escaped quote
								// and does not end the piece. An unterminated quote runs to the
								// end of the input.
								if (c==next) {
									i++;
								}else{
									inQuote=false;
								}
							}else{
								inQuote=false;
							}
						}
					}else{
						if (i>start){
							list.Add(s.Substring(start,i-start));
						}
						start=i;
						inQuote=true;
						quote=c;
					}
					break;
				}

				}
			}
			// The text after the last split becomes the final piece.
			if (start<length) {
				list.Add(s.Substring(start));
			}
			return list;
		}
		private void Classify(FormulaToken token, bool isProperty) {
			string text = ((IToken)token).A();
			char c= text[0];
			if (c=='"'||c=='\'') {
				c=text[text.Length-1];
				if (c=='x'||c=='X') {
					// Length-3 drops the opening quote, the closing quote and the suffix letter.
					this.DecodeEscapes(token,text.Substring(1,text.Length - 3),TokenKind.HexString);
					return;
				}
				if (c=='u'||c=='U') {
					this.DecodeEscapes(token,text.Substring(1,text.Length-3),TokenKind.UnicodeString);
					return;
				}
				((IToken)token).A(TokenKind.StringLiteral);
				((IToken)token).A(text.Substring(1,text.Length - 2));
				return;
			}
			if (c==','&&text.Length==1) {
				((IToken)token).A(TokenKind.Separator);
			}else if (char.IsDigit(c)||c=='.'||c=='-'||c=='+') {//numbers
				if (text.Length > 2&&c=='0'&&(text[1]=='x'||text[1]=='X')) {
					this.DecodeEscapes(token,text.Substring(2),TokenKind.Number);
				}else{
					double num;
					if (double.TryParse(text,System.Globalization.NumberStyles.Float,System.Globalization.CultureInfo.InvariantCulture,out num)) {
						token.A(num);
						((IToken)token).A(TokenKind.Number);
					}
				}
			}else if (text.Length == 1) {
				if (c=='?'||c==':') {
					if (c=='?') {
						((IToken)token).A(TokenKind.Question);
						token.A(LoadState.Loaded);
					}else{
						((IToken)token).A(TokenKind.Colon);
					}
				}
			}
			if (((IToken)token).a()==TokenKind.Identifier) {
				if (System.Array.IndexOf(_keywords,((IToken)token).A()) >= 0) {//formatted keyword
					((IToken)token).A(TokenKind.Keyword);
					token.A(LoadState.Loading);
				}else{
					int index; 
					// The last dot separates qualifier and member, e.g. "obj.val" gives "obj" and
					// "val". A dot at index 0 or 1 keeps only the member part.
					if ((index = text.LastIndexOf('.')) >= 0) {//non-keyword
						((IToken)token).A(true);
						token.A(Messages2.ct());
						if (index > 1) {
							token.A(text.Substring(0,index));
							((IToken)token).A(text.Substring(index + 1));
						}else{
							((IToken)token).A(text.Substring(index + 1));
						}
					}
				}
			}
			token.A(isProperty);
			if (token.A()) {
				// Assumes the text is in _keywords; otherwise IndexOf returns -1 and the lookup
				// throws.
				int val = System.Array.IndexOf(_keywords,((IToken)token).A());
				token.A(_precedence[val]);
				if (((IToken)token).A()==Messages2.se()) {
					token.A(LoadState.Loaded);
				}
				if (token.b() == UNARY) {//unary
					((IToken)token).A(TokenKind.Unary);
					token.A(LoadState.Loaded);
				}
			}
		}
		private void DecodeEscapes(FormulaToken token, string v, TokenKind kind) {//hex encoded characters or numbers
			string chunk;
			int status;
			int count;
			int offset;
			int code;
			int width;
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(100);
			// Each char takes 2 hex digits, or 4 for unicode strings, e.g. 8 digits with width 4
			// give 2 chars.
			width = 2;
			if (kind == TokenKind.UnicodeString) {
				width = 4;
			}
			count = v.Length/width;
			offset = 0;
			if (count * width != v.Length) {
				offset = v.Length % width - width;
				count++;
			}
			chunk = v.Substring(0, width + offset);
			status = 0;
			while (status==0 && count > 0) {
				if (int.TryParse(chunk,System.Globalization.NumberStyles.AllowHexSpecifier,null,out code)) {
					stringBuilder.Append((char)code);
				}else{
					// Any chunk that is not hex stops decoding, and the token is left unchanged.
					status = -1;
				}
				offset += width;
				if ((count = count - 1) > 0) {
					chunk = v.Substring(offset,width);
				}
			}
			if (status == 0) {
				((IToken)token).A(stringBuilder.ToString());
				((IToken)token).A(kind);
				// A hex number keeps NaN as its value and its text is replaced by the decimal
				// form. If it does not fit in a long it becomes a HexString.
				if (kind == TokenKind.Number) {
					token.A(double.NaN);
					long num;
					if (long.TryParse(v,System.Globalization.NumberStyles.AllowHexSpecifier,null,out num)) {
						((IToken)token).A(num.ToString());
					} else{
						((IToken)token).A(TokenKind.HexString);
					}
				}
			}
		}
		public override Instruction Compile(FormulaToken t) {
			if (t.a() && ((IToken)t).A()==Messages2.SY()) {
				((IToken)t).A(Messages2.si());
				t.A(false);
			}
			Instruction prGroup = new Instruction(t);
			if (this.IsArithmetic(t)) {
				prGroup.A(InstructionKind.Arithmetic);
				if (((IToken)t).A()==Messages2.se()) {
					prGroup.A(OperatorToken.Power);
				}else if (((IToken)t).A()==Messages2.sd()) {
					prGroup.A(OperatorToken.FloorDivide);
				}else{
					// The OperatorToken values must equal the character codes of the operators'
					// first characters.
					prGroup.A((OperatorToken)((IToken)t).A()[0]);
				}
			}else if (this.IsComparison(t)) {
				prGroup.A(InstructionKind.Comparison);
				prGroup.A((OperatorToken)((IToken)t).A()[0]);
				string val = ((IToken)t).A();
				if (val==Messages2.Sz()||val==Messages2.sC()) {
					prGroup.A(OperatorToken.GreaterOrEqual);
				}else if (val==Messages2.sa()||val==Messages2.sc()) {
					prGroup.A(OperatorToken.LessOrEqual);
				}
				if (t.a()) {
					prGroup.c();
					prGroup.A(Messages2.Cw()+((IToken)prGroup).A());
				}
			}else if (this.IsLogical(t)) {
				prGroup.A(InstructionKind.Logical);
				// Adding 128 keeps logical and assignment codes apart from arithmetic and bitwise
				// codes that share a first character, e.g. code 38 maps to 166.
				prGroup.A((OperatorToken)(128+((IToken)t).A()[0]));
			}else if (this.IsBitwise(t)) {
				prGroup.A(InstructionKind.Bitwise);
				prGroup.A((OperatorToken)((IToken)t).A()[0]);
			}else if (this.IsConditional(t)) {
				prGroup.A(InstructionKind.Conditional);
				prGroup.A((OperatorToken)((IToken)t).A()[0]);
			}else if (this.IsAssignment(t)) {
				prGroup.A(InstructionKind.Assignment);
				prGroup.A((OperatorToken)(128+((IToken)t).A()[0]));
				// Text starting with '/' must be at least two characters long here.
				if (((IToken)t).A()[0]=='/'&&((IToken)t).A()[1]=='/') {
					prGroup.A(OperatorToken.FloorDivideAssign);
				}
			}else if (((IToken)t).A()==Messages2.Cw()) {
				prGroup.A(InstructionKind.Logical);
				prGroup.A(OperatorToken.Not);
			}else{
				// Any text not found in the category tables, and not Cw, is rejected with an
				// ApplicationException.
				throw new System.ApplicationException(Messages2.sL()+((IToken)t).A());
			}
			return prGroup;
		}
		private bool IsArithmetic(FormulaToken t) {
			int val = System.Array.IndexOf(_arithmetic,((IToken)t).A());
			if (val!=-1) {
				return true;
			}
			return false;
		}
		private bool IsComparison(FormulaToken t) {
			int val = System.Array.IndexOf(_comparison,((IToken)t).A());
			if (val!=-1) {
				return true;
			}
			return false;
		}
		private bool IsLogical(FormulaToken t) {
			int val = System.Array.IndexOf(_logical,((IToken)t).A());
			if (val!=-1) {
				return true;
			}
			return false;
		}
		private bool IsBitwise(FormulaToken t) {
			int val = System.Array.IndexOf(_bitwise,((IToken)t).A());
			if (val!=-1) {
				return true;
			}
			return false;
		}
		private bool IsConditional(FormulaToken t) {
			int val = System.Array.IndexOf(_conditional,((IToken)t).A());
			if (val!=-1) {
				return true;
			}
			return false;
		}
		private bool IsAssignment(FormulaToken t) {
			int val = System.Array.IndexOf(_assignment,((IToken)t).A());
			if (val!=-1) {
				return true;
			}
			return false;
		}
	}
}
