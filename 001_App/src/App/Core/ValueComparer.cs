/*
 * Compares boxed values by value and supplies zero defaults per type. AreEqual treats two nulls as
 * equal, uses Equals for matching types, compares differing integer types as decimals and
 * differing floating types with a relative tolerance.
 */
namespace App.Core {
	using System;
	using System.Globalization;

	public static class ValueComparer {
		public static bool AreEqual( object first, object second )
		{
			if ( first == null && second == null ) return true;
			// Exactly one null is never equal to anything.
			if ( first != null && second == null || null == first && second != null ) return false;
			
			var firstType  = first.GetType();
			var secondType = second.GetType();
			
			if ( firstType != secondType )
			{
				// For example, int 5 and long 5 both become decimal 5, so they compare equal.
				if ( IsNumericType( firstType ) && IsNumericType( secondType ) )
				{
					return Convert.ToDecimal( first, CultureInfo.InvariantCulture ).Equals(
						Convert.ToDecimal( second, CultureInfo.InvariantCulture ) );
				}
				
				// Mixed floating types go through double with a tolerance; int 1 against double
				// 1.0 reaches neither branch and returns false.
				if ( first is Double || first is Single || first is Decimal )
				{
					if ( second is Double || second is Single || second is Decimal )
					{
						return AreApproximatelyEqual( Convert.ToDouble( first, CultureInfo.InvariantCulture ),
							Convert.ToDouble( second, CultureInfo.InvariantCulture ) );	
					}		
				}
				
				return false;	
			}

			return first.Equals( second );
		}

		public static bool AreApproximatelyEqual( double first, double second ) {
			if ( first == second ) return true;
			// The constant is double machine epsilon, scaled by both magnitudes plus 10; for
			// values near 1e6 the window is about 4.4e-10.
			var epsilon = ( Math.Abs( first ) + Math.Abs( second ) + 10.0 ) * 2.2204460492503131e-16;
			var result  = first - second;
			
			return -epsilon < result && epsilon > result;
		}

		public static bool IsNumericType( Type type ) {
			switch ( Type.GetTypeCode( type ) ) {
			case TypeCode.SByte:
			case TypeCode.Byte:
			case TypeCode.Int16:
			case TypeCode.UInt16:
			case TypeCode.Int32:
			case TypeCode.UInt32:
			case TypeCode.Int64:
			case TypeCode.UInt64:
				return true;
			}
			return false;
		}
		
		public static object GetDefaultValue( Type type ) {
			if ( !type.IsValueType )
				return null;
			
			// Small integral types and Char all get a boxed Int32 zero, and UInt64 a boxed Int64,
			// so the boxed type may differ from the requested one.
			switch ( Type.GetTypeCode( type ) ) {
				case TypeCode.Boolean:
					return false;
				
				case TypeCode.Single:
					return 0f;
				
				case TypeCode.Double:
					return 0.0;
				
				case TypeCode.Char:
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
					return 0;
				
				case TypeCode.Decimal:
					return (Decimal)0;
				
				case TypeCode.DateTime:
					return new DateTime();
				
				case TypeCode.Int64:
				case TypeCode.UInt64:
					return 0L;
			}
			
			if ( type == typeof (Guid) )
				return new Guid();
			
			if ( type == typeof (DateTimeOffset) )
				return new DateTimeOffset();
			
			// Any other value type yields null.
			return null;
		}
	}

}
