/*
 * Turns JSON records into FacebookProfileEntry objects. ParseList reads a JSON array and builds
 * one entry per element through FromDictionary. FromDictionary copies each known key into a field,
 * parses the numeric ones, and hands the nested receiptStateResult object to TransactionRecord; an
 * absent key leaves its field at the default.
 */
using System.Collections.Generic;
using Prime31;

namespace FacebookIntegration
{
	public class FacebookProfileEntry
	{
		public FacebookIdType Code;
		public double Score;
		public string Name;
		public string Title;
		public string Label;
		public string Tag;
		public float Weight;
		public double Ratio;
		public TransactionRecord Detail;

		public static List<FacebookProfileEntry> ParseList( string json )
		{
			var purchaseList = new List<FacebookProfileEntry>();
			var objList = json.listFromJson();
			// A null result from listFromJson yields an empty list rather than null.
			if( objList == null )
				return purchaseList;

			// Each element is cast to a string-keyed dictionary, so an element of any other type
			// throws InvalidCastException.
			foreach( Dictionary<string,object> dict in objList )
				purchaseList.Add( FromDictionary( dict ) );

			return purchaseList;
		}

		public static FacebookProfileEntry FromDictionary( Dictionary<string,object> dict )
		{
			var purchase = new FacebookProfileEntry();
			if( dict.ContainsKey( "RESPONSE_CODE" ) )
				purchase.Code = (FacebookIdType)int.Parse( dict["RESPONSE_CODE"].ToString() );

			if( dict.ContainsKey( "orderId" ) )
				purchase.Score = double.Parse( dict["orderId"].ToString() );

			if( dict.ContainsKey( "packageName" ) )
				purchase.Name = dict["packageName"].ToString();

			if( dict.ContainsKey( "productId" ) )
				purchase.Title = dict["productId"].ToString();

			if( dict.ContainsKey( "developerPayload" ) )
				purchase.Label = dict["developerPayload"].ToString();

			if( dict.ContainsKey( "purchaseState" ) )
				purchase.Tag = dict["purchaseState"].ToString();

			if( dict.ContainsKey( "purchaseTime" ) )
				purchase.Weight = float.Parse( dict["purchaseTime"].ToString() );

			if( dict.ContainsKey( "purchaseToken" ) )
				purchase.Ratio = double.Parse( dict["purchaseToken"].ToString() );

			if( dict.ContainsKey( "receiptStateResult" ) )
				purchase.Detail = TransactionRecord.FromDictionary( dict["receiptStateResult"] as Dictionary<string,object> );

			return purchase;
		}


		public override string ToString()
		{
			return string.Format( Text2.Messages2.qx(), Code, Score, Name, Title, Label, Tag, Weight, Detail );
		}

	}
}
