/*
 * Returns the MD5 of a string's UTF-8 bytes as lowercase hex, using the framework's MD5 provider.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Networking
{
	[NotRenamed]
	[NotConverted]
	public static class Md5Helper
	{
		[NotRenamed]
		public static string ComputeMd5Hex(string input)
	    {		
	        // Use input string to calculate MD5 hash
	        UTF8Encoding ue = new UTF8Encoding();
	        byte[] bytes = ue.GetBytes(input);
	         System.Security.Cryptography.MD5CryptoServiceProvider md5 =
	            new System.Security.Cryptography.MD5CryptoServiceProvider();
	        byte[] hashBytes = md5.ComputeHash(bytes);
			string hashString = "";

			for (int i = 0; i < hashBytes.Length; i++)
			{
				// Convert.ToString(b, 16) drops a leading zero, so PadLeft turns 0x0a into "0a";
				// 16 bytes give 32 characters.
				hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
			}

			return hashString.PadLeft(32, '0');
	    }	
	}
}
