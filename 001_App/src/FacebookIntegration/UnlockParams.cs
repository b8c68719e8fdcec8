using System;
using UnityEngine;
using System.Runtime.InteropServices;

namespace FacebookIntegration
{
#if (UNITY_ANDROID)
	public class UnlockParams
	{
		[DllImport ("unlock")] static extern IntPtr pxsmsunlock_params();
		[DllImport ("unlock")] static extern IntPtr pxsmsunlock_param(string key, string val, bool is_url);
		[DllImport ("unlock")] static extern IntPtr pxsmsunlock_param2(string key, string val, bool is_url, int max);
		[DllImport ("unlock")] static extern void pxsmsunlock_param_extension_id(IntPtr param, String value);

		private IntPtr javaobject;
		private IntPtr globalref;
		private string type;

		public static int StatusPending = 0;
		public static int StatusSuccess = 1;
		public static int StatusFailed = -1;
		public static int StatusAborted = -2;

		public UnlockParams()
		{
			javaobject = pxsmsunlock_params ();
			globalref = AndroidJNI.NewGlobalRef (javaobject);
		}

		public UnlockParams(string key, string value, bool isurl)
		{
			javaobject = pxsmsunlock_param (key, value, isurl);
			globalref = AndroidJNI.NewGlobalRef (javaobject);
		}

		public UnlockParams(string key, string value, bool isurl, int max)
		{
			javaobject = pxsmsunlock_param2 (key, value, isurl, max);
			globalref = AndroidJNI.NewGlobalRef (javaobject);
		}

		public void AssignExtensionId(string extensionId)
		{
			type = extensionId;
			pxsmsunlock_param_extension_id (GetGlobalRef (), extensionId);
		}

		public String GetExtensionId()
		{
			return type;
		}
		
		public IntPtr GetGlobalRef()
		{
			return globalref;	
		}
	}
#endif
}
