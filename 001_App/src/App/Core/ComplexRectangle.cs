/*
 * Holds a pair of Complex values as two opposite points of a rectangle, and lets that pair be
 * copied, compared, serialized and turned to and from text. The serialization constructor and
 * GetObjectData store the two points under the same two keys. ComplexRectangleConverter routes
 * string conversions through ToString and Parse, so property editors read and write the value in
 * that text form.
 */
using System;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.ComponentModel;
using Common2;

namespace App.Core
{
	/// <summary>
	/// A simple class to store two points on a 2D plane.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ComplexRectangleConverter))]
	public struct ComplexRectangle : ISerializable, ICloneable
	{
		private Complex first;
		private Complex second;

		public ComplexRectangle(Complex a, Complex b)
		{
			first = a;
			second = b;
		}

		public ComplexRectangle(ComplexRectangle o)
		{
			first = o.GetFirst();
			second = o.GetSecond();
		}

		/// <summary>
		/// The formatter calls this on deserialization; it must look up the same two key strings
		/// that GetObjectData writes, because values are fetched by name, not by position.
		/// </summary>
		private ComplexRectangle(SerializationInfo info, StreamingContext context)
		{
			first = (Complex)info.GetValue(Text2.Messages2.Ek(), typeof(Complex));
			second = (Complex)info.GetValue(Text2.Messages2.EL(), typeof(Complex));
		}

		public Complex GetFirst()
		{
			return first;
		}

		public void SetFirst(Complex p)
		{
			first = p;
		}

		public Complex GetSecond()
		{
			return second;
		}

		public void SetSecond(Complex p)
		{
			second = p;
		}

		/// <summary>
		/// Writing second before first does no harm, since SerializationInfo entries are read back
		/// by key.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue(Text2.Messages2.EL(), second, typeof(Complex));
			info.AddValue(Text2.Messages2.Ek(), first, typeof(Complex));
		}

		object ICloneable.Clone()
		{
			return new ComplexRectangle(this);
		}

		public ComplexRectangle Copy()
		{
			return new ComplexRectangle(this);
		}

		/// <summary>
		/// On a match, each of the two Match.Result templates builds a substring that Complex.A
		/// turns into one point. Text the pattern does not match throws ParseException instead of
		/// yielding a default rectangle.
		/// </summary>
		public static ComplexRectangle Parse(string text)
		{
			Regex reg = new Regex(Text2.Messages2.El());
			Match m = reg.Match(text);
			if (m.Success)
			{
				return new ComplexRectangle(Complex.A(m.Result(Text2.Messages2.EM())), Complex.A(m.Result(Text2.Messages2.Em())));
			}
			else
			{
				throw new App.Threading.ParseException(Text2.Messages2.EG());
			}
		}

		/// <summary>
		/// Corners come in this order: first; a point built from second.A() and first.a(); second;
		/// then a point built from first.A() and second.a(). Each entry shares one component with
		/// the entry after it, and the last shares one with the first.
		/// </summary>
		public Complex[] GetCorners()
		{
			Complex[] b = new Complex[4];
			b[0] = first;
			b[1] = new Complex(second.A(), first.a());
			b[2] = second;
			b[3] = new Complex(first.A(), second.a());
			return b;
		}

		/// <summary>
		/// XOR is symmetric, so a rectangle and the one with first and second swapped get the same
		/// hash, even though Equals tells them apart.
		/// </summary>
		public override int GetHashCode()
		{
			return first.GetHashCode() ^ second.GetHashCode();
		}

		public override bool Equals(object o)
		{
			if (o is ComplexRectangle)
			{
				ComplexRectangle other = (ComplexRectangle)o;
				return first == other.GetFirst() && second == other.GetSecond();
			}
			else
			{
				return false;
			}
		}

		public override string ToString()
		{
			return String.Format(Text2.Messages2.EN(), first, second);
		}

		/// <summary>
		/// ComplexRectangle.Equals here is the inherited static object.Equals, which boxes both
		/// structs and ends in the Equals override above.
		/// </summary>
		public static bool operator ==(ComplexRectangle a, ComplexRectangle b)
		{
			return ComplexRectangle.Equals(a, b);
		}

		public static bool operator !=(ComplexRectangle a, ComplexRectangle b)
		{
			return !ComplexRectangle.Equals(a, b);
		}
	}

    /// <summary>
    /// Converts a string representation of ComplexRectangle into a ComplexRectangle
    /// </summary>
    public class ComplexRectangleConverter : ExpandableObjectConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type t)
        {
            if (t == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, t);
        }

        // Overrides the CanConvertTo method of TypeConverter.
        // The ITypeDescriptorContext interface provides the context for the
        // conversion. Typically, this interface is used at design time to 
        // provide information about the design-time container.
        public override bool CanConvertTo(ITypeDescriptorContext context, Type t)
        {
            if (t == typeof(string))
            {
                return true;
            }

            return base.CanConvertTo(context, t);
        }

        // Overrides the ConvertTo method of TypeConverter.
        public override object ConvertTo(ITypeDescriptorContext context,
            System.Globalization.CultureInfo info, object o,
            Type t)
        {
            if (t == typeof(string) && o is ComplexRectangle)
            {
                return ((ComplexRectangle)o).ToString();
            }

            return base.ConvertTo(context, info, o, t);
        }

        // Overrides the ConvertFrom method of TypeConverter.
        public override object ConvertFrom(ITypeDescriptorContext context,
            System.Globalization.CultureInfo info, object o)
        {
            // Strings go through Parse, so an unmatched string surfaces as ParseException. Any
            // other source type is left to the base converter.
            if (o.GetType() == typeof(string))
            {
                return ComplexRectangle.Parse((string)o);
            }

            return base.ConvertFrom(context, info, o);
        }
    }
}
