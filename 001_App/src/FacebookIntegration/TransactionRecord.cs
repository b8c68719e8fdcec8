/*
 * Builds TransactionRecord objects from JSON, either as an array or as a single object, using
 * Prime31's parser. Each dictionary goes through FromDictionary, which reads optional keys from
 * Text2.Messages2. Integer fields are parsed with int.Parse, and Kind is cast from an int.
 * Equality is based on hashes: GetHashCode combines Kind, Count, TransactionId and Title, and
 * Equals compares only those hashes.
 */
using System;
using System.Collections.Generic;
using Prime31;

namespace FacebookIntegration
{
	public class TransactionRecord: IEquatable<TransactionRecord>
	{
		

		 public string TransactionId, Title, Message;
		
		public int Count;
		
		public int Score;
		
		public RecordKind Kind;
		
		
		public static List<TransactionRecord> ParseList( string lstJson )
		{
			var records = new List<TransactionRecord>();
			
			var recordDicts = Prime31.JsonExtensions.listFromJson( lstJson );
			// If the parser returns null, the caller gets an empty list instead of null.
			if( recordDicts == null )
				return records;
			
			foreach( Dictionary<string,object> dict in recordDicts )
				records.Add( TransactionRecord.FromDictionary( dict ) );
			
			return records;
		}
		
		public static TransactionRecord ParseSingle( string lstJson )
		{
			var obj = Prime31.JsonExtensions.dictionaryFromJson( lstJson );
			// Input that does not decode to an object gives a record with all fields at their
			// defaults.
			if( obj == null )
				return new TransactionRecord();
			else
				return TransactionRecord.FromDictionary( Prime31.JsonExtensions.dictionaryFromJson( lstJson ) );
		}
		
		/// <summary>
		/// Any key that is missing keeps its default: null strings, 0 for Count and Score, and Kind
		/// as enum value 0.
		/// </summary>
		public static TransactionRecord FromDictionary(Dictionary<string,object> dict)
		{
			var record = new TransactionRecord();

			if( dict.ContainsKey( Text2.Messages2.qY() ) )
				record.TransactionId = dict[Text2.Messages2.qY()].ToString();

			if( dict.ContainsKey( Text2.Messages2.Rd() ) )
				record.Title = dict[Text2.Messages2.Rd()].ToString();

			if( dict.ContainsKey( Text2.Messages2.RE() ) )
				record.Message = dict[Text2.Messages2.RE()].ToString();

			if( dict.ContainsKey( Text2.Messages2.Re() ) )
				record.Count = int.Parse( dict[Text2.Messages2.Re()].ToString() );

			if( dict.ContainsKey( Text2.Messages2.RF() ) )
				record.Kind = (RecordKind)int.Parse(dict[Text2.Messages2.RF()].ToString() );

			if( dict.ContainsKey( Text2.Messages2.Rf() ) )
				record.Score = int.Parse(dict[Text2.Messages2.Rf()].ToString() );

			return record;
		}


		
		public override string ToString()
		{
			return string.Format( Text2.Messages2.RG(), TransactionId, Count, Title, Kind, Score );
		}
		
		#region IEquatable Implementation
		
		public override int GetHashCode()
		{
			var hashCode = 0;
			// The multiplications may overflow; unchecked lets them wrap instead of throwing.
			unchecked
			{
				// Seeding with 0 makes this first step just Kind's hash, call it h. After Count =
				// 2, the hash becomes (h*397) ^ 2.
				hashCode = (hashCode*397) ^ Kind.GetHashCode();
				hashCode = (hashCode*397) ^ Count.GetHashCode();
				hashCode = (hashCode*397) ^ (TransactionId != null ? TransactionId.GetHashCode() : 0);
				hashCode = (hashCode*397) ^ (Title != null ? Title.GetHashCode() : 0);
				return hashCode;
			}
		}
		
		/// <summary>
		/// Two records are equal when their hashes match. Message and Score are ignored, and
		/// distinct field values that happen to collide also compare equal.
		/// </summary>
		public bool Equals(TransactionRecord other)
		{
			if( ReferenceEquals( other, null ) )
				return false;
			
			return this.GetHashCode() == other.GetHashCode();
		}
		#endregion
	}
}
