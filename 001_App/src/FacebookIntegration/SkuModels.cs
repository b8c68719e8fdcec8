/*
 * Turns parsed JSON arrays of Hashtables into lists of SmsMessage and InAppProduct records. Each
 * constructor reads fixed keys taken from Messages2. InAppProduct also maps its kind text to an
 * enum.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Text2;

namespace FacebookIntegration
{
	public class SmsMessage
	{	
		public string Reference;
		public string Title;
		public string Amount;
		public string Subtitle;
		public string Timestamp;
		public string Category;
		
		/// <summary>
		/// Each element must be a Hashtable; foreach casts it and throws InvalidCastException
		/// otherwise. A null list throws.
		/// </summary>
		public static List<SmsMessage> ParseList(ArrayList al)
		{
			List<SmsMessage> messages = new List<SmsMessage>();
			
			foreach(Hashtable table in al)
			{
				messages.Add(new SmsMessage(table));
			}
			
			return messages;
		}
		
		/// <summary>
		/// Every key read here is required: a missing key yields null, and its ToString throws
		/// NullReferenceException. JSON numbers arrive from JsonCodec as double, so Amount holds
		/// that double formatted in the current culture; for example, 12.5 becomes "12,5" under a
		/// comma locale.
		/// </summary>
		public SmsMessage(Hashtable table)
		{		
			Reference = table[Messages2.PQ()].ToString();
			Title = table[Messages2.cc()].ToString();
			Amount = table[Messages2.Pq()].ToString();
			Subtitle = table[Messages2.PR()].ToString();
			Timestamp = table[Messages2.Pr()].ToString();
			Category = table[Messages2.ht()].ToString();
		}
		
		public override string ToString()
		{
			return String.Format(Messages2.PS(), Title, Subtitle, Amount, Category, Reference);
		}
	}
	
	public class InAppProduct
	{
		public enum ProductKind
		{
			Unknown = 0,
			Consumable = 1,
			Subscription = 2,
			NonConsumable = 3,
		}

		public string KindText;
		public string ProductId;
		public string Title;
		public string Description;
		
		public static List<InAppProduct> ParseList(ArrayList al)
		{
			List<InAppProduct> products = new List<InAppProduct>();
			
			foreach(Hashtable table in al)
			{
				products.Add(new InAppProduct(table));
			}
			
			return products;
		}

		/// <summary>
		/// The first three keys are required, as in SmsMessage. Description is optional and read
		/// from either of two keys; the second one wins when both exist, and Description stays null
		/// when neither does.
		/// </summary>
		public InAppProduct(Hashtable table)
		{		
			KindText = table[Messages2.cc()].ToString();
			ProductId = table[Messages2.Ps()].ToString();
			Title = table[Messages2.PR()].ToString();
			if(table.ContainsKey(Messages2.PT()))
			{
				Description = table[Messages2.PT()].ToString();
			}
			if(table.ContainsKey(Messages2.Pt()))
			{
				Description = table[Messages2.Pt()].ToString();
			}
		}

		/// <summary>
		/// Compares KindText by exact, case-sensitive equality against three Messages2 values. Null
		/// or any other text gives Unknown.
		/// </summary>
		public ProductKind GetKind()
		{
			string kind = KindText;
			if(kind == null)
			{
				return ProductKind.Unknown;
			}
			if(kind == Messages2.PU())
			{
				return ProductKind.Consumable;
			}
			if(kind == Messages2.Pu())
			{
				return ProductKind.Subscription;
			}
			if(kind == Messages2.PV())
			{
				return ProductKind.NonConsumable;
			}
			return ProductKind.Unknown;
		}
		
		public override string ToString()
		{
			return String.Format(Messages2.Pv(), KindText, ProductId, Title);
		}
	}
}
