/*
 * Turns JSON into ItemRecord objects. ParseList decodes a JSON array with Prime31 and hands each
 * element to FromDictionary. FromDictionary copies whichever keys are present, using key strings
 * from Text2.Messages2, into string fields, a bool flag and a list of long ids. Absent keys leave
 * the defaults. ToString formats every field through a format string that is also taken from
 * Text2.Messages2.
 */
using System;
using System.Collections.Generic;
using Prime31;


namespace FacebookIntegration
{
	public class ItemRecord
	{
		public string Identifier, DisplayName, ReferenceCode, Alias, Summary, Detail, Reward, Tier, Amount;

		public bool IsEnabled;

		/// <summary>
		/// Created here, so Ids is empty rather than null when the id key is missing.
		/// </summary>
		public List<long> Ids = new List<long>();


		public static List<ItemRecord> ParseList(string json)
		{
			var records = new List<ItemRecord>();
			var items = Prime31.JsonExtensions.listFromJson(json);
			// Each array element is cast to Dictionary<string,object>, so an element that is not a
			// JSON object throws InvalidCastException.
			foreach( Dictionary<string,object> item in items )
				records.Add(ItemRecord.FromDictionary(item) );

			return records;
		}


		/// <summary>
		/// Every value is turned into text with ToString, so a JSON number becomes its string form
		/// in the field.
		/// </summary>
		public static ItemRecord FromDictionary(Dictionary<string,object> dict)
		{
			var record = new ItemRecord();

			if( dict.ContainsKey( Text2.Messages2.qY() ) )
				record.Identifier = dict[Text2.Messages2.qY()].ToString();
			if( dict.ContainsKey( Text2.Messages2.qy() ) )
				record.DisplayName = dict[Text2.Messages2.qy()].ToString();
			if( dict.ContainsKey( Text2.Messages2.qZ() ) )
				record.ReferenceCode = dict[Text2.Messages2.qZ()].ToString();
			if( dict.ContainsKey( Text2.Messages2.Pq() ) )
				record.Alias = dict[Text2.Messages2.Pq()].ToString();
			if( dict.ContainsKey( Text2.Messages2.qz() ) )
				record.Summary = dict[Text2.Messages2.qz()].ToString();

			if( dict.ContainsKey( Text2.Messages2.RA() ) )
				record.Detail = dict[Text2.Messages2.RA()].ToString();
			if( dict.ContainsKey( Text2.Messages2.Ra() ) )
				record.Reward = dict[Text2.Messages2.Ra()].ToString();

			if( dict.ContainsKey( Text2.Messages2.RB() ) )
				record.Tier = dict[Text2.Messages2.RB()].ToString();
			if( dict.ContainsKey( Text2.Messages2.Rb() ) )
				record.Amount = dict[Text2.Messages2.Rb()].ToString();
			if( dict.ContainsKey( Text2.Messages2.RC() ) )
				record.IsEnabled = bool.Parse( dict[Text2.Messages2.RC()].ToString() );
			if( dict.ContainsKey( Text2.Messages2.Rc() ) && dict[Text2.Messages2.Rc()] is System.Collections.IList )
			{
				var ids = dict[Text2.Messages2.Rc()] as System.Collections.Generic.List<object>;
				foreach( var id in ids )
					record.Ids.Add( Convert.ToInt64( id ) );
			}

			return record;
		}


		public override string ToString()
		{
			// The placeholder indices follow this argument order, which puts Reward (index 5)
			// before Detail (index 6).
			return string.Format( Text2.Messages2.RD(), Identifier, DisplayName, ReferenceCode, Alias, Summary, Reward, Detail, Tier, Amount, IsEnabled );
		}
	}
}
