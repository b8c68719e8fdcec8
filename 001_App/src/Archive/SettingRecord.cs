/*
 * Describes one stored archive entry as JSON metadata (id, hash, format, version, key and size)
 * and orders records by Id from highest to lowest.
 */
using System.Text;
using Behaviors;

namespace Archive
{
	public sealed class SettingRecord : global::System.IComparable
	{
		[JsonMember(PropertyName="id", Required=RequiredMode.Always)]
		public long Id;
		[JsonMember(PropertyName="hash", Required=RequiredMode.Always)]
		public string Hash;
		[JsonMember(PropertyName="t", Required=RequiredMode.Default)]
		int format;
		[JsonMember(PropertyName="v", Required=RequiredMode.Default)]
		public long Version;
		[JsonMember(PropertyName="k", Required=RequiredMode.Default)]
		public long Key;
		[JsonMember(PropertyName="c", Required=RequiredMode.Default)]
		public int Size;
		public string Label;
		public string Note;
		
		[JsonMember(Ignore = true)]
		public SerializationFormat Format
		{
			set { format = (int)value; }
			get{ return (SerializationFormat)format; }
		}
		
		internal SettingRecord() {}

		/// <summary>
		/// Clears only Hash, Id and Version, and returns the same instance so calls can be chained.
		/// </summary>
		internal SettingRecord Reset()
		{
			Hash = string.Empty;
			Id = 0L;
			Version = 0L;

			return this;
		}
		
		public override string ToString()
		{
			var x = new StringBuilder();

			x.AppendFormat(Text2.Messages2.Fo(), Hash);
			x.AppendFormat(Text2.Messages2.FP(), Id);
			x.AppendFormat(Text2.Messages2.Fp(), Format);
			x.AppendFormat(Text2.Messages2.FQ(), Version);
			x.AppendFormat(Text2.Messages2.Fq(), Key);

			return x.ToString();
		}

		public int CompareTo(object o)
		{
			var x = o as SettingRecord;

			if (null != x)
				return Id.CompareTo(x.Id) * -1;

			return 0;
		}
	}
}
