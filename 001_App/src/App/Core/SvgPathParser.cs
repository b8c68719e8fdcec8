/*
 * Turns an SVG path data string into a flat list of PathCommandData values. The string is split
 * with a regex pattern, empty pieces are dropped, and each piece goes through ParseSegment into a
 * command letter plus float arguments. A switch then copies those arguments into the fields that
 * match the command kind. A lowercase letter marks the command relative. A moveto with extra
 * coordinate pairs expands into one MoveTo followed by LineTo commands, as SVG treats trailing
 * pairs.
 */
namespace App.Core {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text.RegularExpressions;
	using Algorithms;

	public static partial class SvgPathParser {

		public static IEnumerable<PathCommandData> ParsePath( String svgPathString ) {
		    //http://www.w3.org/TR/SVG/paths.html#PathDataBNF

			var split = Regex.Split( svgPathString, Text2.Messages2.dO() );
			var substrings = from s in split where !string.IsNullOrEmpty( s ) select s;
			
			var result = new List<PathCommandData>();
			
			foreach ( var substring in substrings ) 
			{
				var segment = ParseSegment( substring );
				
				var cmd = new PathCommandData();
				// For example, 'l' yields a relative LineTo and 'L' an absolute one.
				cmd.IsRelative = char.IsLower( segment.Command );

				// Matching on the uppercase letter lets both cases share one branch.
				switch ( char.ToUpper( segment.Command ) ) {
					case 'M':
						cmd.Kind = PathCommandKind.MoveTo;
						cmd.X    = segment.Arguments[0];
						cmd.Y    = segment.Arguments[1];
						
						// With a single pair, the lone MoveTo is added after the switch.
						if (segment.Arguments.Count <= 2) {
							break;
						}
						
						// For example, "M 10 20 30 40 50 60" has six arguments: the loop adds
						// MoveTo(10,20), then LineTo(30,40), and the final LineTo(50,60) is added
						// after the switch, giving three commands.
						for (int i = 2; i < segment.Arguments.Count; i+=2) {
							// PathCommandData is a struct, so Add stores a copy and reassigning
							// cmd afterwards leaves the stored command unchanged.
							result.Add( cmd );
						
							// Implicit line segments are flagged relative when the M is
							// lowercase.
							cmd = new PathCommandData()
                                { Kind = PathCommandKind.LineTo, IsRelative = char.IsLower( segment.Command ) };
                            						
							cmd.X = segment.Arguments[i+0];
							cmd.Y = segment.Arguments[i+1];
						}
						break;
					case 'L':
						cmd.Kind = PathCommandKind.LineTo;
						cmd.X    = segment.Arguments[0];
						cmd.Y    = segment.Arguments[1];
						break;
					case 'H':
						cmd.Kind = PathCommandKind.HorizontalLine;
						cmd.X    = segment.Arguments[0];
						break;
					case 'V':
						cmd.Kind = PathCommandKind.VerticalLine;
						cmd.Y    = segment.Arguments[0];
						break;
					// Six arguments: first control point, second control point, then end point.
					case 'C':
						cmd.Kind = PathCommandKind.CurveTo;
						cmd.X1   = segment.Arguments[0];
						cmd.Y1   = segment.Arguments[1];
						cmd.X2   = segment.Arguments[2];
						cmd.Y2   = segment.Arguments[3];
						cmd.X    = segment.Arguments[4];
						cmd.Y    = segment.Arguments[5];
						break;
					case 'S':
						cmd.Kind = PathCommandKind.SmoothCurveTo;
						cmd.X2   = segment.Arguments[0];
						cmd.Y2   = segment.Arguments[1];
						cmd.X    = segment.Arguments[2];
						cmd.Y    = segment.Arguments[3];
						break;
					case 'Q':
						cmd.Kind = PathCommandKind.QuadraticCurveTo;
						cmd.X1   = segment.Arguments[0];
						cmd.Y1   = segment.Arguments[1];
						cmd.X    = segment.Arguments[2];
						cmd.Y    = segment.Arguments[3];
						break;
					case 'T':
						cmd.Kind = PathCommandKind.SmoothQuadraticCurveTo;
						cmd.X    = segment.Arguments[0];
						cmd.Y    = segment.Arguments[1];
						break;
					case 'A':
						cmd.Kind          = PathCommandKind.ArcTo;
						cmd.ArcX          = segment.Arguments[0];
						cmd.ArcY          = segment.Arguments[1];
						cmd.XAxisRotation = segment.Arguments[2];
						// Any positive value sets the flag; zero leaves it false.
						cmd.LargeArcFlag  = segment.Arguments[3] > 0f;
						// The flag is kept as the float's string form, so 1 becomes "1".
						cmd.SweepFlag     = segment.Arguments[4].ToString();
						cmd.X             = segment.Arguments[5];
						cmd.Y             = segment.Arguments[6];
						break;
					case 'Z': // has no args
						cmd.Kind = PathCommandKind.ClosePath;
						break;
	
					// An unrecognised letter still reaches the Add below, with Kind at its default
					// MoveTo and zero coordinates.
					default:
						break;
				}
				
				result.Add(cmd);	
			}
						
			return result;
		}

		/// <summary>
		/// MoveTo is 0, so it is also the Kind of a default PathCommandData.
		/// </summary>
		public enum PathCommandKind {
			MoveTo = 0,
			LineTo = 1,
			HorizontalLine = 2,
			VerticalLine = 3,
			CurveTo = 4,
			SmoothCurveTo = 5,
			QuadraticCurveTo = 6,
			SmoothQuadraticCurveTo = 7,
			ArcTo = 8,
			ClosePath = 9,
		}

		/// <summary>
		/// Holds the fields any command kind may need; fields a kind does not use stay at their
		/// defaults.
		/// </summary>
		public struct PathCommandData {
			public PathCommandKind Kind;
			public bool  IsRelative;
			
			public float X;
			public float Y;
			
			public float X1;
			public float Y1;
			
			public float X2;
			public float Y2;
			
			public float  ArcX;
			public float  ArcY;
			public float  XAxisRotation;
			public bool   LargeArcFlag;
			public string SweepFlag;
		}

		/// <summary>
		/// Pairs a command letter with its numeric arguments; both are fixed once constructed.
		/// </summary>
		private class PathSegment {
			public char         Command { get; private set; }
			public IList<float> Arguments { get; private set; }
			
			public PathSegment( char command, params float[] arguments ) {
				this.Command   = command;
				this.Arguments = Enumerables.i( arguments );
			}
			
			public PathSegment( char command, IList<float> arguments ) {
				this.Command   = command;
				this.Arguments = arguments;
			}
		}

	}

}
