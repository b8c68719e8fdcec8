namespace App.Core {
	using System;
	using System.Text;
    using System.Linq;

    /// <summary>
	/// Utility extensions for the String Class.  These methods 
	/// focus around the idea of providing visually similar cognitive flow.
	/// </summary>
	public static class StringExtensions2 {

		/// <summary>
		/// Makes Static Beautiful String into String.
		/// </summary>
		public static string ToPascalCase( this String text )  {
		    // Separators are dropped and the next character is uppercased; other characters keep
		    // their case. The first character is always uppercased, so "hello_WORLD" becomes
		    // "HelloWORLD".
		    var result = new StringBuilder( text.Length );
			bool hasSpace = true;
			
			foreach ( var c in text ) 
            {
				switch ( c ) {
				    case ' ':
				    case '_':
				    case '-':
				    case '\t':
				    case '\v':
						//e.g. "hello_WORLD"
						hasSpace = true;
						continue;
						
					default:
					    if ( hasSpace ) 
						{
							result.Append( Char.ToUpper( c ) );
						} 
						else
						{
							result.Append( c );
						}
						
						hasSpace = false;
						break;
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// Returns an integer indiciacting how many times the given sequence exists in the string
		/// </summary>
		/// <param name="text">The string to search through</param>
		/// <param name="value">The key string to find instances of</param>
		/// <returns>The number of instances of value inside of text</returns>
		public static int CountOccurrences( this string text, string value ) 
		{
			// An empty value matches at every index, and n would never advance, so it is rejected
			// first.
			if ( string.IsNullOrEmpty( value ) )
				return 0;
			
			int count = 0, n = 0;
			
			while ( ( n = text.IndexOf( value, n, StringComparison.Ordinal ) ) != -1 ) 
			{
				// Searching resumes after the match, so overlaps are not counted: "aaaa" holds
				// "aa" twice.
				n += value.Length;
				++count;
			}
			
			return count;
		}

		/// <summary>
		/// Returns the to nth occurence of a given argument within the string's first consecutive instances.
		/// </summary>
		/// <param name="s">The target string</param>
		/// <param name="c">The char to find the nth of</param>
		/// <param name="n">The n index to get until</param>
		/// <returns>-1 when the char count is less than the argument or doesnt exist, otherwise returns nth index of char</returns>
		public static int IndexOfNth( this string s, char c, int n ) 
		{
			// n is 1-based; n of zero or less returns -1. In "a.b.c" the 2nd '.' is at 3.
			int i = -1;
			
			for( int ii = 0; ii < n; ii++ ) 
			{
				int j = s.IndexOf( c, i+1 );
				
				if ( 0 > j ) return -1;
				
				i = j;
			}
					
			return i;
		}
	}
}
