/*
 * Static wrapper over Unity's PlayerPrefs. Calls mostly pass straight through. Bools are stored as
 * the ints 1 and 0, and hashtables are stored as JSON strings encoded with Prime31 and decoded
 * back into a dictionary on read. Save flushes pending writes to storage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;


namespace FacebookIntegration
{
	public class PlayerPrefsStore
	{
		private static bool isReady;

		public static bool IsReady
		{
			get
			{
				return isReady;
			}
		}

		public static bool Save()
		{
			PlayerPrefs.Save();
			// The result is true whatever PlayerPrefs.Save did.
			return true;
		}

		public static bool HasKey( string key )
		{
			return PlayerPrefs.HasKey( key );
		}

		public static List<object> CreateEmptyList()
		{
			return new List<object>();
		}

		public static void DeleteKey( string keyName )
		{
			PlayerPrefs.DeleteKey( keyName );
		}

		public static void DeleteAll()
		{
			PlayerPrefs.DeleteAll();
		}

		public static void SetInt( string key, int value )
		{
			PlayerPrefs.SetInt( key, value );
		}

		public static int GetInt( string key )
		{
			// Unity's default is used, so a missing key reads as 0.
			return PlayerPrefs.GetInt( key );
		}

		public static void SetFloat( string key, float value )
		{
			PlayerPrefs.SetFloat( key, value );
		}

		public static float GetFloat( string key )
		{
			return PlayerPrefs.GetFloat( key );
		}

		public static void SetString( string key, string value )
		{
			PlayerPrefs.SetString( key, value );
		}

		public static string GetString( string key )
		{
			return PlayerPrefs.GetString( key );
		}

		public static void SetBool( string key, bool value )
		{
			// Stored as an int, so the same key can also be read with GetInt.
			PlayerPrefs.SetInt( key, value ? 1 : 0 );
		}

		public static bool GetBool( string key )
		{
			// Only the value 1 counts as true; a missing key (default 0), or an int such as 2
			// written through SetInt, reads as false.
			return PlayerPrefs.GetInt( key, 0 ) == 1;
		}

		public static void SetHashtable( string key, Hashtable value )
		{
			var json = Prime31.Json.encode( value );
			// Stored as plain JSON text under the key; GetDictionary is the matching reader.
			PlayerPrefs.SetString( key, json );
		}

		public static System.Collections.IDictionary GetDictionary( string key )
		{
			var json = PlayerPrefs.GetString( key );
			// The decoded result is cast to Dictionary<string,object>, so the stored JSON must be
			// an object.
			return ( System.Collections.Generic.Dictionary<string, object> )Prime31.JsonExtensions.dictionaryFromJson( json );
		}
	}
}
