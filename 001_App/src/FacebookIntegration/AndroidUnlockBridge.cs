/*
 * Gives C# access to one Java object on Android: the static constructor gets it once from a static
 * Java method, and each Invoke method calls a method on it. On any other platform the constructor
 * and every Invoke method return without doing anything.
 */
using System;
using UnityEngine;
using Text2;

namespace FacebookIntegration
{
	public class AndroidUnlockBridge
	{
		private static AndroidJavaObject communicator;

		static AndroidUnlockBridge()
		{
			if(Application.platform != RuntimePlatform.Android)
			{
				return;
			}
			using (AndroidJavaClass ajc = new AndroidJavaClass(Messages2.Pl()))
			{
				communicator = ajc.CallStatic<AndroidJavaObject>(Messages2.jU());
			}
		}

		public static void InvokeStringArray(string[] buttons)
		{			
			if(Application.platform != RuntimePlatform.Android)
			{
				return;
			}
			// The method is looked up by name and JNI signature on every call, and the whole array
			// is passed as a single JNI argument.
			IntPtr method_id = AndroidJNI.GetMethodID(communicator.GetRawClass(), Messages2.PM(), Messages2.Pm());
			AndroidJNI.CallVoidMethod(communicator.GetRawObject(),
				method_id, AndroidJNIHelper.CreateJNIArgArray(new object[]{buttons}));
		}
		
		public static void InvokeStringArg(string msg)
		{		
			if(Application.platform != RuntimePlatform.Android)
			{
				return;
			}
			// msg is passed to the Java method as its only argument.
			communicator.Call(Messages2.PN(), new object[] {msg});
		}
		
		public static void InvokeNoArg()
		{
			if(Application.platform != RuntimePlatform.Android)
			{
				return;
			}
			communicator.Call(Messages2.Pn());
		}
	}
}
