/*
 * Sends batches of records to an HTTP endpoint from a Unity coroutine. SubmitRecords fills missing
 * identity fields and groups records by EndpointKind. ProcessBatches then resolves the UA code and
 * domain, serializes each group into a JSON-style array, and either queues it offline, fails it or
 * posts it with an MD5 checksum header. CreateResponseRoutine waits for the reply and calls the
 * completion or failure handler. SetDefaults must run before SubmitRecords, because SubmitRecords
 * calls Equals on the stored defaults.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Hud;

namespace Networking
{
	public class ApiClient
	{
		/// <summary>
		/// Stored by SetDefaults. ProcessBatches substitutes them for empty arguments, and
		/// GetTarget returns the domain.
		/// </summary>
		private string defaultUaCode;
		private string defaultDomain;

		public void SetDefaults(string uaCode, string domain) {
			 defaultUaCode = uaCode;
			 defaultDomain = domain;
		}

		public void SubmitRecords(List<Record> appHits, BatchCompletedHandler sendDidFinish, BatchFailedHandler sendDidFail, bool isBackground, string uaCode, string domain) {
			// Returns early only when neither the defaults nor the arguments supply both a UA code
			// and a domain. With defaults set and both arguments empty, the call goes on, because
			// ProcessBatches later swaps in the defaults. The error is reported only for
			// foreground sends.
			if ((defaultUaCode.Equals(string.Empty) || defaultDomain.Equals(string.Empty)) &&
			     (uaCode.Equals(string.Empty) || domain.Equals(string.Empty))) {
				if (!isBackground) {
					HostContext.ReportError(Constants.MESSAGE_UA_ERROR);
				}
				return;		
			}
			// Groups records by Kind, after adding ClientId, DeviceId and EngineVersion to each
			// record only when the key is absent. Parameters is a Hashtable reference, so these
			// additions also show up in the caller's records.
			Dictionary<EndpointKind, List<Record>> appTypeDict = new Dictionary<EndpointKind, List<Record>>();
			foreach (Record ah in appHits) {
				if (appTypeDict.ContainsKey(ah.Kind)) {
					if (!ah.Parameters.ContainsKey(ParameterNames.Names[ParameterNames.ParameterName.ClientId]))
						ah.Parameters.Add(ParameterNames.Names[ParameterNames.ParameterName.ClientId], HostContext.GetServices().Identity.GetClientId());
					if(!ah.Parameters.ContainsKey(ParameterNames.Names[ParameterNames.ParameterName.DeviceId]))
						ah.Parameters.Add(ParameterNames.Names[ParameterNames.ParameterName.DeviceId], HostContext.GetServices().Identity.GetDeviceId());
					if(!ah.Parameters.ContainsKey(ParameterNames.Names[ParameterNames.ParameterName.EngineVersion]))
						ah.Parameters.Add(ParameterNames.Names[ParameterNames.ParameterName.EngineVersion], HostContext.GetSettings().EngineVersion);
					appTypeDict[ah.Kind].Add(ah);
				} else {
					if (!ah.Parameters.ContainsKey(ParameterNames.Names[ParameterNames.ParameterName.ClientId]))
						ah.Parameters.Add(ParameterNames.Names[ParameterNames.ParameterName.ClientId], HostContext.GetServices().Identity.GetClientId());
					if(!ah.Parameters.ContainsKey(ParameterNames.Names[ParameterNames.ParameterName.DeviceId]))
						ah.Parameters.Add(ParameterNames.Names[ParameterNames.ParameterName.DeviceId], HostContext.GetServices().Identity.GetDeviceId());
					if(!ah.Parameters.ContainsKey(ParameterNames.Names[ParameterNames.ParameterName.EngineVersion]))
						ah.Parameters.Add(ParameterNames.Names[ParameterNames.ParameterName.EngineVersion], HostContext.GetSettings().EngineVersion);
					appTypeDict.Add(ah.Kind, new List<Record>{ah});
				}
			}
			ProcessBatches(appTypeDict,sendDidFinish,sendDidFail,isBackground, uaCode, domain);
		}

		/// <summary>
		/// For each non-empty group, builds the URL, makes sure ClientId is present and non-null,
		/// serializes the parameter tables and picks a delivery path. Groups are visited in
		/// Dictionary enumeration order, which is not specified.
		/// </summary>
		public void ProcessBatches(Dictionary<EndpointKind, List<Record>> appHits, BatchCompletedHandler sendDidFinish, BatchFailedHandler sendDidFail, bool isBackground, string uaCode, string domain)
		{
			// Empty arguments fall back to the SetDefaults values. uaCode goes into the URL and
			// domain into the checksum.
			if(uaCode.Equals(string.Empty))
				uaCode = defaultUaCode;
			if(domain.Equals(string.Empty))
				domain = defaultDomain;

			foreach (KeyValuePair<EndpointKind, List<Record>> kvp in appHits)
			{				
				List<Record> hits = kvp.Value;
				if (hits.Count == 0)
					continue;
				
				// The first record's Kind selects the endpoint name from EndpointNames. A record
				// of another Kind in the same list makes sendDidFail receive the whole group.
				EndpointKind appType = hits[0].Kind;
				string fullUrl = BuildUrl(EndpointNames[appType], uaCode);
				
				List<Hashtable> aParams = new List<Hashtable>();
				for(int i = 0; i < hits.Count;i++) {
					if (appType != hits[i].Kind) {
						HostContext.LogError("Inconsistent AppType");
						if (sendDidFail!= null) {
							sendDidFail(hits);
						}
					}
					// Besides adding a missing ClientId, this also replaces a ClientId entry whose
					// value is null.
					if (!hits[i].Parameters.ContainsKey(ParameterNames.Names[ParameterNames.ParameterName.ClientId])) {
							hits[i].Parameters.Add(ParameterNames.Names[ParameterNames.ParameterName.ClientId], HostContext.GetServices().Identity.GetClientId());
							}else if (hits[i].Parameters[ParameterNames.Names[ParameterNames.ParameterName.ClientId]] == null) {
							hits[i].Parameters[ParameterNames.Names[ParameterNames.ParameterName.ClientId]]= HostContext.GetServices().Identity.GetClientId();
							}
					if (hits[i].RetryCount > 1) {
						aParams.Add(hits[i].Parameters);
					}
					else {
							aParams.Add(hits[i].Parameters);
					}
				}
				
				// This one payload string is used as the offline queue entry, the POST body and
				// the checksum input.
				string failedString = SerializeBatch(aParams);
				// If logging enabled, and not a background message, store the message
				if(HostContext.GetSettings().LoggingEnabled && !isBackground && !HostContext.GetSettings().StaggerFlag)
				{
					if(HostContext.GetSettings().LogToFile)
						HostContext.Log(Constants.MESSAGE_QUEUE_AMOUNT);	
					// The queued group is reported to sendDidFinish with success true before any
					// network send takes place.
					HostContext.GetServices().OfflineQueue.Enqueue(failedString, appType);
					if(sendDidFinish != null)
						sendDidFinish(hits, true);
					continue;
				}else
				{
					// Without StaggerFlag the group is failed here, so the post below runs only
					// when StaggerFlag is set.
					if(!HostContext.GetSettings().StaggerFlag){
						if(!isBackground)
						{
							HostContext.LogError(Constants.LOG_MODE_PAYLOAD);
						}
						if(sendDidFail != null)
							sendDidFail(hits);
						continue;
					}
				}
				// The checksum is the MD5 of the payload followed by the domain, so the same
				// payload sent under another domain gets a different token.
				string uniqueToken = ComputeMd5(failedString + domain);
				
				WWW request = CreatePost(fullUrl, failedString, uniqueToken);
				
				// Start web request
				HostContext.StartRoutine(CreateResponseRoutine(request,sendDidFinish,sendDidFail,isBackground,failedString,uniqueToken,hits));
			}
		}

		#region Web Request Coroutine

		/// <summary>
		/// Sends the UTF-8 bytes of data as the body, with the token in a checksum header. Unity's
		/// WWW begins the request as soon as it is constructed.
		/// </summary>
		public static WWW CreatePost(string url, string data, string token)
		{
			WWW www = null;
			
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);
			Dictionary<string, string> jsonHeader = new Dictionary<string, string>();
			jsonHeader.Add ("X-GAN-CheckSum", token);
			www = new WWW(url, bytes, jsonHeader);
			
			return www;
		}

		/// <summary>
		/// Coroutine that yields until the request completes, optionally logs the URL, payload and
		/// token, then classifies the result. Success calls sendDidFinish(hits, true). An
		/// unauthorized-client reply, or an exception whose message contains
		/// ERROR_UNEXPECTED_TOKEN, calls sendDidFail(null). Every other failure calls
		/// sendDidFail(hits).
		/// </summary>
		public static IEnumerator CreateResponseRoutine(WWW reqtest, BatchCompletedHandler sendDidFinish, BatchFailedHandler sendDidFail, bool isBackground, string failedString, string token, List<Record> hits)
		{
			reqtest.threadPriority = ThreadPriority.Low;
			yield return reqtest;
			
			if(HostContext.GetSettings().LogToFile && !isBackground)
			{	
				HostContext.Log(Constants.MESSAGE_INSTANT_URL + reqtest.url);
				HostContext.Log(Constants.MESSAGE_INSTANT_PAYLOAD + failedString);
				HostContext.Log(Constants.MESSAGE_INSTANT_TOKEN + token);
			}
			
			try{
				// A transport error counts only if IsSuccessResponse also rejects the request. The
				// thrown exception is handled by the catch below.
				if(!string.IsNullOrEmpty(reqtest.error) && !IsSuccessResponse(reqtest))
					throw new Exception(reqtest.error);

				// If the decoded value is not a Hashtable, the cast throws and the catch below
				// handles it.
				Hashtable jj = (Hashtable)JsonParser.Decode(reqtest.text);
				// Because && binds tighter than ||, IsSuccessResponse alone counts as success even
				// when the body carries no OK code.
				if(jj != null && jj.ContainsKey(Constants.RETURNED_ERRORS_CODE) && jj[Constants.RETURNED_ERRORS_CODE].ToString().Equals(Constants.ERRORS_OK_CODE) || IsSuccessResponse(reqtest))
				{
					// Log message!
					if(HostContext.GetSettings().LogToFile && !isBackground)
					{
						HostContext.Log(Constants.MESSAGE_INSTANT_RESPONSE + reqtest.text);
					}
					
					if(sendDidFinish != null)
						sendDidFinish(hits, true);
				}
				else if(jj != null && jj.ContainsKey(Constants.RETURNED_ERROR_CODE) && jj[Constants.RETURNED_ERROR_CODE].ToString().Equals(Constants.ERROR_BUNDLE_ID_CODE) && jj.ContainsKey(Constants.RETURNED_REASON_CODE) && jj[Constants.RETURNED_REASON_CODE].ToString().Equals(Constants.ERRORS_UNAUTH_CLIENT_CODE))
				{
					// Authentication error
					if(!isBackground){
						HostContext.LogError(Constants.MESSAGE_INSTANT_ERROR + reqtest.text +Constants.SEND_RETURNED_WARNING);
					}
					if(sendDidFail != null)						sendDidFail(null);
				}else
				{
					// Log message!
					if(!isBackground)
					{
						HostContext.LogError(Constants.MESSAGE_INSTANT_ERROR + reqtest.text);
					}
					
					// General send error
					if(sendDidFail != null)
						sendDidFail(hits);
				}
			}catch (Exception e) {
				if(!isBackground)
				{
					HostContext.LogError(Constants.MESSAGE_INSTANT_ERROR+ e.Message);
				}
				if (e.Message.Contains(Constants.ERROR_UNEXPECTED_TOKEN)){
					if (sendDidFail!= null)
						sendDidFail(null);
				}else {
					if (sendDidFail!= null)
						sendDidFail(hits);
				}
			}
		}
		#endregion

		#region Url Creation

		/// <summary>
		/// With a token the result is base + postHost + separator + internalToken; without one it
		/// is just base + postHost.
		/// </summary>
		public static string BuildEndpoint(bool withToken)
		{
			if (withToken)
				return GetBaseUrl() + postHost + Constants.URL_SEPARATOR + internalToken;
			return GetBaseUrl() + postHost;
		}

		/// <summary>
		/// Joins base, postHost, internalToken, uaCode and endpointName, putting URL_SEPARATOR
		/// before each of the last three.
		/// </summary>
		public static string BuildUrl(string endpointName, string uaCode)
		{
			return GetBaseUrl() + postHost + Constants.URL_SEPARATOR + internalToken + Constants.URL_SEPARATOR + uaCode + Constants.URL_SEPARATOR + endpointName;
		}

		/// <summary>
		/// Uses SECURE_URL_PREFIX only when Application.absoluteURL already starts with it;
		/// otherwise it uses URL_PREFIX.
		/// </summary>
		private static string GetBaseUrl()
		{
			if (Application.absoluteURL.StartsWith(Constants.SECURE_URL_PREFIX))
				return Constants.SECURE_URL_PREFIX;
			return Constants.URL_PREFIX;
		}
		#endregion

		#region Parameter Creation
		
		// Checksum md5 function
		public static string ComputeMd5(string i_source) {
			// Builds the result by appending each of the 16 hash bytes, in order, formatted with
			// CHECKSUM_HEADER_FORMAT.
			var utf8=new System.Text.UTF8Encoding(); 
			var hasher=new System.Security.Cryptography.MD5CryptoServiceProvider(); 
			var hash=hasher.ComputeHash(utf8.GetBytes(i_source)); 
			var output=Constants.EMPTY_STRING; 
			for(int i=0; i<hash.Length;i++) 
				output=output+string.Format(Constants.CHECKSUM_HEADER_FORMAT, hash[i]);
			return output;
		}
		
		public static string ComputeSha1(string input){
			byte[] utf8encode = System.Text.Encoding.UTF8.GetBytes(input);
			System.Security.Cryptography.SHA1CryptoServiceProvider sha = new System.Security.Cryptography.SHA1CryptoServiceProvider();
			// BitConverter.ToString joins bytes with dashes, as in "AB-01". Every SHA1_REPLACE is
			// then replaced with EMPTY_STRING.
			return BitConverter.ToString(sha.ComputeHash(utf8encode)).Replace(Constants.SHA1_REPLACE, Constants.EMPTY_STRING);
		}
		
		public string GetTarget()
		{
			return defaultDomain;
		}
		
		#endregion
		
		#region Debug Functions
		
		/// <summary>
		/// Treats a request as successful when the first three characters of its error match one of
		/// six codes. It also succeeds when the second space-separated token of the
		/// UNITY_HTTP_RESPONSE header parses to 200–299, so "X 204 Y" passes and "X 404 Y" fails.
		/// Any exception, such as an error shorter than three characters, returns false.
		/// </summary>
		public static bool IsSuccessResponse(WWW request)
		{
			try{
				if(!string.IsNullOrEmpty(request.error)){
					string error = request.error.Substring(0,3);
					if (error.Equals(Constants.SUCCESS_CODE) || error.Equals(Constants.REDIRECT_CODE) || error.Equals(Constants.USER_ERROR_CODE) ||
					    error.Equals(Constants.SERVER_CODE) || error.Equals(Constants.PROXY_ERROR_CODE) || error.Equals(Constants.CONNECTION_ERROR_CODE))
						return true;
				}
				
				// Unity bug
				if(!request.responseHeaders.ContainsKey(Constants.UNITY_HTTP_RESPONSE))
					return false;
				
				string val = request.responseHeaders[Constants.UNITY_HTTP_RESPONSE];
				
				string[] paramSplit = val.Split(new char[]{' '});
				
				if(paramSplit.Length > 1){
					int parsedVal;
					if(int.TryParse(paramSplit[1], out parsedVal))
						if(parsedVal >= 200 && parsedVal < 300) return true;
				}
				return false;
				
			}catch{
				return false;
			}
		}
		#endregion
		
		#region Create Payload
		
		// Creates the payload string with all parameters of the batch.
		public static string SerializeBatch(List<Hashtable> a_params)
		{
			// Wraps the objects in ARRAY_OBJECT and ARRAY_CL. Commas separate objects and pairs,
			// with no trailing comma. Every value is quoted, written with ToString and escaped. Key order
			// follows Hashtable enumeration, so it is not fixed. An empty list gives only the two
			// wrapper constants.
			string ugaString = Constants.EMPTY_STRING;
			ugaString += Constants.ARRAY_OBJECT;
			
			int firstcount = 0;
			int lastcount = 0;
			
			foreach(Hashtable default_hits in a_params)
			{
				ugaString += '{';
				lastcount = 0;
				foreach(object key in default_hits.Keys)
				{
					lastcount++;
					object tmp = ugaString;
					// Keys are appended with ToString and are not escaped, so they must not
					// contain quotes or control characters. A null value becomes an empty quoted
					// string, because Convert.ToString(object) returns an empty string for null.
					ugaString = tmp + Constants.QUOTE + key + Constants.QUOTE_COLON + EscapeJson(Convert.ToString(default_hits[key])) + Constants.QUOTE;				   
					if(lastcount < default_hits.Keys.Count)
						ugaString += ',';
				}						
				ugaString += '}';
				
				firstcount++;
				if(firstcount < a_params.Count)
					ugaString += ',';
				
			}
			
			ugaString += Constants.ARRAY_CL;
			
			return ugaString;
		}

		private static string EscapeJson(string s)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(s.Length);
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < ' ')
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						else
							sb.Append(c);
						break;
				}
			}
			return sb.ToString();
		}
		#endregion
		
		//acceptable URLS
		public static Dictionary<EndpointKind, string> EndpointNames = new Dictionary<EndpointKind, string>() {
			{ EndpointKind.Primary, Constants.POST_URL_TEST },
			{ EndpointKind.Secondary, Constants.POST_URL_RELEASE},
			{ EndpointKind.Tertiary, Constants.POST_URL_DEBUG },
			{ EndpointKind.Quaternary, Constants.POST_URL_SQA}
		};
		
		/// <summary>
		/// Static host and token segments shared by BuildEndpoint and BuildUrl.
		/// </summary>
		private static string postHost = Constants.POST_URL_LEGAL;
		private static string internalToken = Constants.TOKEN_INTERNAL;

		/// <summary>
		/// Called with the group and true on success, including when a group is only queued
		/// offline.
		/// </summary>
		public delegate void BatchCompletedHandler(List<Record> records, bool success);

		/// <summary>
		/// Receives the failed group, or null for an unauthorized-client reply or an
		/// unexpected-token exception.
		/// </summary>
		public delegate void BatchFailedHandler(List<Record> records);

		public enum EndpointKind
		{
			Primary,
			Secondary,
			Tertiary,
			Quaternary
		}

		/// <summary>
		/// One item to send. Kind picks the endpoint and the grouping, and Parameters holds the
		/// key/value pairs written into the payload.
		/// </summary>
		public struct Record
		{
			public EndpointKind Kind;
			public Hashtable Parameters;
			public float Weight;
			public int RetryCount;
		}
	}
}
