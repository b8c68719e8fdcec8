/*
 * Describes one call inside a batch. The constructor stores the upper-cased HTTP method and the
 * relative URL. Headers are collected separately, and BuildParameters merges them into one body
 * string before it returns the internal dictionary itself.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace FacebookIntegration
{
	public class FacebookBatchRequest
	{
		private Dictionary<string, object> dictionary = new Dictionary<string,object>();
		public Dictionary<string,string> Headers = new Dictionary<string, string>();

		public FacebookBatchRequest( string relativeUrl, string httpMethod )
		{
			dictionary["method"] = httpMethod.ToUpper();
			dictionary["relative_url"] = relativeUrl;
		}


		public void AddHeader( string paramName, string value )
		{
			Headers[paramName] = value;
		}


		public Dictionary<string, object> BuildParameters()
		{
			// make sure we setup our Headers
			if( Headers.Count > 0 )
			{
				StringBuilder sb = new StringBuilder();
				// Each pair is written as key=value&, so headers a=1 and b=2 become a=1&b=2 once
				// the trailing ampersand is removed.
				foreach( var kv in Headers )
					sb.AppendFormat( "{0}={1}&", kv.Key, kv.Value );

				// remove the trailing ampersand
				sb.Remove( sb.Length - 1, 1 );
				dictionary["body"] = sb.ToString();
			}

			return dictionary;
		}
	
	}
}
