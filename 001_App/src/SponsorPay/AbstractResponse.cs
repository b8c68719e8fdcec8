/*
 * Base response type holding only a read-write success flag.
 */
using System.Reflection;
using UnityEngine;
using Prime31;


namespace SponsorPay
{
	[Obfuscation(Exclude = true)]
	public class AbstractResponse
	{
		public bool success { get; set; }
	}
}
