/*
 * Wraps one Java object behind static C# methods so Unity game code can call into Android. The
 * static constructor fetches that object once. Each wrapper first returns early when not running
 * on Android, or returns a default such as false, -1 or Vector2.zero. Otherwise it invokes an
 * instance method on the shared object, taking the Java method name from a Text2.Messages2
 * accessor and boxing the arguments in an object array. Some wrappers convert values first (enums
 * and bools to int, a string array to one joined string, a returned string to a Vector2), and
 * three can set a boolean field on the Java object before their call.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections.Generic;

namespace FacebookIntegration {
	public class AndroidPlugin {
		/// <summary>
		/// Shared Java instance used by every wrapper. It is assigned only on Android, so elsewhere
		/// it stays null, and the platform check at the top of each method keeps calls from
		/// reaching it.
		/// </summary>
		private static AndroidJavaObject _ClassRef;

		#region wrapper for java function
		/// <summary>
		/// Runs once, before the first use of any static member. It calls a static method on the
		/// named Java class to obtain the instance, then disposes the class handle while keeping
		/// the returned object.
		/// </summary>
		static AndroidPlugin() {
			if(Application.platform != RuntimePlatform.Android) return;

			using(var ClassN = new AndroidJavaClass(Text2.Messages2.PW())) {
				_ClassRef = ClassN.CallStatic<AndroidJavaObject>(Text2.Messages2.jU());
			}
		}

		public class ShareRequest {
			public string Text;
			public List<string> FilePaths;
			public List<string> Targets;
		}
		
		/// <summary>
		/// Has no platform check, so it runs on every platform. File.ReadAllBytes throws if the
		/// path does not exist. The 1x1 texture is only a placeholder: LoadImage resizes it to the
		/// decoded image, so the logged width and height are the image's. Apply then uploads the
		/// pixels.
		/// </summary>
		public static Texture2D LoadTexture(string what)
		{
			byte[] bytes = File.ReadAllBytes(what);
			Texture2D Result = new Texture2D(1, 1);
			Result.LoadImage(bytes);
			Result.Apply();
			
			Debug.Log(Text2.Messages2.Pw() + Result.width + Text2.Messages2.Lv() + Result.height);
			return Result;
		}
			
		public static void SetFlag(bool what) {
			if(Application.platform != RuntimePlatform.Android) return;
			// AndroidJavaObject.Call selects the Java method by name and argument types, so the
			// order and boxed types in each array must match the Java signature.
			_ClassRef.Call(Text2.Messages2.PX(), new object[] {
				what
			});
		}
		
		/// <summary>
		/// ShareWithTarget casts these to int, so 0, 1 and 2 are the values Java receives;
		/// renumbering them changes the call.
		/// </summary>
		public enum ShareTarget {
			Primary = 0,
			Secondary = 1,
			Tertiary = 2
		}
		public static void ShareWithTarget(string title, uint timeoutSec, bool cancel, ShareTarget type, bool canBeInterrupted)
		{
			if(Application.platform != RuntimePlatform.Android) return;	
			
			// timeoutSec is cast from uint to int. In an unchecked context, values above
			// int.MaxValue wrap to negative numbers, for example 4294967295 becomes -1.
			_ClassRef.Call(Text2.Messages2.Px(), new object[] {
				title, 
				(int)timeoutSec,
				cancel,
				(int)type,
				canBeInterrupted
			});
		}
		
		public static void SetStringFlag(string file, bool loop)
		{
			if(Application.platform != RuntimePlatform.Android) return;
			
			_ClassRef.Call(Text2.Messages2.PY(), new object[] {
				file, loop
			});					
		}		
		
		public static void ShareText(string titleLocalizationKey, string messageALocalizationKey, string iosLanguge)
		{
			// Forwards with an empty string as the fourth argument, so both entry points reach the
			// same Java method.
			ShareTextWithTitle(titleLocalizationKey, messageALocalizationKey, iosLanguge, string.Empty);
		}
		public static void ShareTextWithTitle(string titleLocalizationKey, string messageALocalizationKey, string iosLanguge, string androidLanguage)
		{
			if(Application.platform != RuntimePlatform.Android) return;
			_ClassRef.Call(Text2.Messages2.Py(), new object[] {
				titleLocalizationKey, messageALocalizationKey, iosLanguge, androidLanguage
			});
		}
		
		public static void ShareLinkDetails(string title, string message, 
			string btnTitle1, string btnTitle2, string btnTitle3, string btnTitle4)
		{
			if(Application.platform != RuntimePlatform.Android) return;
			
			
			_ClassRef.Call(Text2.Messages2.PZ(), new object[] {
				title, message, 
				btnTitle1, btnTitle2, btnTitle3, btnTitle4
			});
		}
		
		public static void ShareFullContent(string title, string message, 
			string btnTitle1, string btnTitle2, string btnTitle3, string btnTitle4, string btnTitle5, string btnTitle6)
		{
			if(Application.platform != RuntimePlatform.Android) return;
			
			
			_ClassRef.Call(Text2.Messages2.Pz(), new object[] {
				title, message, 
				btnTitle1, btnTitle2, btnTitle3, btnTitle4, btnTitle5, btnTitle6
			});
		}
		
		public static void OpenPage(string newMessage, string newTitle)
		{
			if(Application.platform != RuntimePlatform.Android) return;
			
			_ClassRef.Call(Text2.Messages2.pA(), new object[] {
				newMessage, 
				newTitle
			});					
		}
		
		public static void Initialize() {
			if(Application.platform != RuntimePlatform.Android) return;
			_ClassRef.Call(Text2.Messages2.pa());			
		}
		
		public static void LogEvent(string audioFile)
		{
			if(Application.platform != RuntimePlatform.Android) return;
			_ClassRef.Call(Text2.Messages2.pB(), new object[] {
				audioFile
			});	
		}
		public static void SetOptionsFlags(string file, bool loop, bool cancel) {
			if(Application.platform != RuntimePlatform.Android) return;
			
			_ClassRef.Call(Text2.Messages2.pb(), new object[] {
				file, loop, cancel
			});					
		}
		
		public static void ShareTextWithFlag(string title, string message, string link, bool flag) {
			// Forwards with an empty extra argument, the same pattern as ShareText.
			ShareTextWithOptions(title, message, link, flag, string.Empty);
		}
		
		public static void ShareTextWithOptions(string title, string message, string link, bool flag, string extra) {
			if(Application.platform != RuntimePlatform.Android) return;
			
			_ClassRef.Call(Text2.Messages2.pC(), new object[] {
				title, message, link, flag, extra
			});					
		}
		
		public static bool IsSupported() {
			// Returns false off Android without touching Java; on Android the result comes
			// straight from the Java call.
			if(Application.platform != RuntimePlatform.Android) return false;
			
			return _ClassRef.Call<bool>(Text2.Messages2.pc());
		}
		public static void ShareToAll(string subject) {
			// Passing null makes ShareFilesList send an empty string as the file list.
			AndroidPlugin.ShareFilesList(subject, null);
		}
		public static void ShareFilesList(string subject, string[] LogNameArray) {
			if(Application.platform != RuntimePlatform.Android) return;

			// A null or empty array leaves this string empty.
			string strLogNameArray = string.Empty;
			if( LogNameArray != null ) {
				if( LogNameArray.Length > 0 ) {
					// Builds the prefix, then each name followed by a separator, so the result
					// ends with a separator. For names a and b it is prefix + a + sep + b + sep.
					strLogNameArray = Text2.Messages2.pD();
					foreach(string logName in LogNameArray) {
						strLogNameArray += logName + Text2.Messages2.Q();
					}
				}
			}
			
			_ClassRef.Call(Text2.Messages2.pd(), new object[] {
				strLogNameArray, subject
			});						
		}
		
		public static void SetPreference(string subject, string value) {
			if(Application.platform != RuntimePlatform.Android) return;
			
			_ClassRef.Call(Text2.Messages2.pE(), new object[] {
				subject, value
			});						
		}		
		
		/// <summary>
		/// tag defaults to null and is passed through unchanged as the fourth argument.
		/// </summary>
		public static void SaveData(string title, string message, string actionTitle, string tag = null) {
			if(Application.platform != RuntimePlatform.Android) return;
			
			_ClassRef.Call(Text2.Messages2.pe(), new object[] {
				title, message, actionTitle, tag
			});
		}
		
		public static void Notify(string audioFile)
		{
			if(Application.platform != RuntimePlatform.Android) return;
			
			
			_ClassRef.Call(Text2.Messages2.pF(), new object[] {
				audioFile
			});					
		}
		
		public static void Subscribe(string video)
		{
			if(Application.platform != RuntimePlatform.Android) return;
			
			
			_ClassRef.Call(Text2.Messages2.pf(), new object[] {
				video
			});					
		}
		
		public static void Unsubscribe(string audioFile)
		{
			if(Application.platform != RuntimePlatform.Android) return;
			
			
			_ClassRef.Call(Text2.Messages2.pG(), new object[] {
				audioFile
			});					
		}
		
		public static bool HasPermission(string callbackFunctionName, string callbackGameObjectName)
		{
			// Returns false off Android. On Android both names are passed along and the Java
			// call's boolean is returned as is.
			if(Application.platform != RuntimePlatform.Android) return false;
			
			return _ClassRef.Call<bool>(Text2.Messages2.pg(), new object[] {
				callbackFunctionName,
				callbackGameObjectName
			});
		}
		
		public static void SetFloatValue(string audioFile, float volume)
		{
			if(Application.platform != RuntimePlatform.Android) return;
			
			
			_ClassRef.Call(Text2.Messages2.pH(), new object[] {
				audioFile, volume
			});	
		}
		
		public static Vector2 GetVector2Value(string videoFile) {
			// Returns Vector2.zero off Android without asking Java.
			if(Application.platform != RuntimePlatform.Android) return Vector2.zero;
			
			string Result = _ClassRef.Call<string>(Text2.Messages2.ph(), new object[] {
				videoFile
			});
			
			// Expects at least two comma-separated integers, so "640,480" yields (640, 480). Extra
			// parts are ignored. A reply without a comma throws IndexOutOfRangeException, and a
			// non-integer part throws FormatException from int.Parse.
			string[] ResultArr = Result.Split(new char[] {','});
			
			Vector2 ResultVec = new Vector2(
				int.Parse(ResultArr[0]),
				int.Parse(ResultArr[1])
			);
			
			return ResultVec;
		}
		
		public static void SetEnabled(bool val)
		{
			if(Application.platform != RuntimePlatform.Android) return;
			// The bool crosses to Java as the int 1 or 0, not as a boolean.
			_ClassRef.Call(Text2.Messages2.pI(), new object[] {
				(val == true) ? 1 : 0
			});
		}
		
		public static void SetIntPair(int videoWidth, int videoHeight) {
			if(Application.platform != RuntimePlatform.Android) return;
			
			
			_ClassRef.Call(Text2.Messages2.pi(), new object[] {
				videoWidth, videoHeight
			});
		}
		
		public static void Start() {
			if(Application.platform != RuntimePlatform.Android) return;
			_ClassRef.Call(Text2.Messages2.pJ());
		}
		
		public static void Stop() {
			if(Application.platform != RuntimePlatform.Android) return;
						
			_ClassRef.Call(Text2.Messages2.pj());
		}

		public static void ShareToDestination(string event_name)  {
			// Uses PostDestination.abH as the destination; ShareToTarget casts the enum to int
			// before the call.
			ShareToTarget(event_name, PostDestination.abH);
		}
		public static void ShareToTarget(string event_name, PostDestination net_type)  {
			if(Application.platform != RuntimePlatform.Android) return;
			
			_ClassRef.Call(Text2.Messages2.pK(), new object[] {
				event_name, (int)net_type
			});					
		}
				
		public static void Reset() {
			if(Application.platform != RuntimePlatform.Android) return;

			_ClassRef.Call(Text2.Messages2.pk());
		}
		public static void SetLongWithTarget(long startTime, PostDestination net_type) {
			if(Application.platform != RuntimePlatform.Android) return;

			// startTime is boxed as a 64-bit long, so the matching Java parameter must be a long.
			_ClassRef.Call(Text2.Messages2.pL(), new object[] {
				startTime, (int)net_type
			});
		}
		
		public static void SetScale(float timeout) {
			if(Application.platform != RuntimePlatform.Android) return;
			
			_ClassRef.Call(Text2.Messages2.pl(), new object[] {
				timeout
			});
		}
		
		public static void SetVolume(float commission) {
			if(Application.platform != RuntimePlatform.Android) return;
			
			_ClassRef.Call(Text2.Messages2.pM(), new object[] {
				commission
			});
		}
		
		public static void SetThreeStrings(string appId, string userId, string userMail) {
			if(Application.platform != RuntimePlatform.Android) return;
			
			_ClassRef.Call(Text2.Messages2.pm(), new object[] {
				appId, userId, userMail
			});
		}
		
		public static void ConfigureSession(int maxItemSoft, int overPage, int maxItem, string table, string schema, bool isPageClear = false) {
			if(Application.platform != RuntimePlatform.Android) return;
						
			// When requested, sets a boolean field on the Java object to true before the call.
			// SubmitScore and Flush set the same field, and nothing shown here sets it back to
			// false.
			if (isPageClear)
			{
				_ClassRef.Set<bool>(Text2.Messages2.pN(), true);
			}
			
			_ClassRef.Call(Text2.Messages2.pn(), new object[] {
				maxItemSoft, overPage, maxItem, table, schema
			});
		}
		
		public static void SubmitScore(string table, string schema, bool isPageClear = false) {
			if(Application.platform != RuntimePlatform.Android) return;
			
			// Same field as in ConfigureSession, set only when isPageClear is true and before the
			// call.
			if (isPageClear)
			{
				_ClassRef.Set<bool>(Text2.Messages2.pN(), true);
			}
			_ClassRef.Call(Text2.Messages2.pO(), new object[] {
				table, schema
			});
		}

		public static void Refresh() {
			if(Application.platform != RuntimePlatform.Android) return;
			
			_ClassRef.Call(Text2.Messages2.po());
		}

		public static void Flush(bool isPageClear = false) {
			if(Application.platform != RuntimePlatform.Android) return;
			
			// Same field as in ConfigureSession, set before the argument-less call only when
			// isPageClear is true.
			if (isPageClear)
			{
				_ClassRef.Set<bool>(Text2.Messages2.pN(), true);
			}
			
			_ClassRef.Call(Text2.Messages2.pP());
		}
		
		public static void SetRect(string table, int overPage, int maxItem, int pickType, int pickValue) {
			if(Application.platform != RuntimePlatform.Android) return;
			
			_ClassRef.Call(Text2.Messages2.pp(), new object[] {
				table, overPage, maxItem, pickType, pickValue
			});
		}
		
		public static void Clear() {
			if(Application.platform != RuntimePlatform.Android) return;
			
			_ClassRef.Call(Text2.Messages2.pQ());
		}
		
		public static void Remove(string otherSchema) {
			if(Application.platform != RuntimePlatform.Android) return;
			
			_ClassRef.Call(Text2.Messages2.pq(), new object[] {
				otherSchema
			});
		}
		
		public static void SetBounds(int maxItemSoft, int overPage, int maxItem, int pickType) {
			if(Application.platform != RuntimePlatform.Android) return;
			
			_ClassRef.Call(Text2.Messages2.pR(), new object[] {
				maxItemSoft, overPage, maxItem, pickType
			});
		}
		
		public static int StartRequest(long reqTime, string url, string headers, string requestBody, string callback, int requestCode = -1) {
			// Returns -1 off Android, the same value a caller uses to ask for a generated request
			// code.
			if(Application.platform != RuntimePlatform.Android) return -1;
			// Random.Range with int bounds excludes the maximum, so the generated code lies
			// between 0 and int.MaxValue - 1. Passing -1 explicitly also gets a random code.
			if(requestCode == -1) requestCode = UnityEngine.Random.Range(0, int.MaxValue);
			
			// Returns whatever int the Java method returns; the request code is only one of its
			// inputs.
			return _ClassRef.Call<int> (Text2.Messages2.pr(), new object[] {
				reqTime, url, headers, requestBody, callback, requestCode
			});
		}

		public static void SetCount(int quality)
		{
			if(Application.platform != RuntimePlatform.Android) return;
			// quality is boxed as an int, matching an int parameter on the Java side.
			_ClassRef.Call(Text2.Messages2.pS(), new object[] {
				quality
			});
		}

		/// <summary>
		/// Takes no arguments, like Resume below; both depend on the instance created in the static
		/// constructor.
		/// </summary>
		public static void Pause() {
			if(Application.platform != RuntimePlatform.Android) return;
			_ClassRef.Call(Text2.Messages2.ps());
		}

		public static void Resume() {
			if(Application.platform != RuntimePlatform.Android) return;
			_ClassRef.Call(Text2.Messages2.pT());
		}
		
		#endregion
	}
}
