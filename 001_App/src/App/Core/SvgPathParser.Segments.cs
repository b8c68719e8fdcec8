using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace App.Core {

	public static partial class SvgPathParser {

		private static readonly Regex NumberPattern = new Regex( @"[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?" );

		/// <summary>
		/// A segment is its command letter followed by its numbers, separated by spaces, commas or
		/// signs as SVG allows.
		/// </summary>
		private static PathSegment ParseSegment( string text ) {
			text = text.Trim();
			var arguments = new List<float>();
			foreach ( Match number in NumberPattern.Matches( text.Substring( 1 ) ) )
				arguments.Add( float.Parse( number.Value, CultureInfo.InvariantCulture ) );
			return new PathSegment( text[0], arguments );
		}
	}
}
