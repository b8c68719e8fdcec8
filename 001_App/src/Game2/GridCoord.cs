/*
 * Mutable three-part grid position with value equality and text output.
 */
using System;
namespace Game2
{
	public struct GridCoord
	{
		public int Column, Row, Layer;

		public GridCoord(int column, int row, int layer)
		{
			this.Column = column;
			this.Row = row;
			this.Layer = layer;
		}

		/// <summary>
		/// Both operators box the pair and defer to Equals, which the struct leaves to ValueType,
		/// comparing Column, Row and Layer field by field.
		/// </summary>
		public static bool operator ==(GridCoord left, GridCoord right)
		{
			return object.Equals(left, right);
		}

		public static bool operator !=(GridCoord left, GridCoord right)
		{
			return ! object.Equals(left, right);
		}

		public override bool Equals(object obj)
		{
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return string.Format(Text2.Messages2.JO(), this.Column, this.Row, this.Layer);
		}
	}
}
