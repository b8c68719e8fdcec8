/*
 * SPUser for Android that forwards each call to one Java object through AndroidJavaObject.
 * NativePut sends a JSON string, and GetJsonMessage sends a key and returns the Java method's
 * string result.
 */
using UnityEngine;


namespace SponsorPay
{
	public class AndroidSPUser : SPUser
	{
		#region Private properties
		private AndroidJavaObject spUser;

		private AndroidJavaObject SPUserObject
		{
			get
			{
				// The Java object is created on first use and then reused for every later call.
				if(this.spUser == null){
					this.spUser = new AndroidJavaObject(Text2.Messages2.zq());
				}
				return this.spUser;
			}
		}
		#endregion

		#region implemented abstract members of SPUser
		protected override void NativePut(string json)
		{
			this.SPUserObject.Call(Text2.Messages2.mr(), new object[1]{json});
		}

		protected override string GetJsonMessage(string key)
		{
			return this.SPUserObject.Call<string>(Text2.Messages2.Ob(), new object[1]{key});
		}
		#endregion
	}
}
