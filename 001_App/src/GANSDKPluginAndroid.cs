/*
 * Exposes a static C# API where each call runs the static Java method of the same name on an
 * Android Java class. The class handle is created once and reused, so these calls only work on
 * Android, where AndroidJavaClass is available.
 */
using System.Reflection;
using UnityEngine;

[Obfuscation(Exclude = true)]
public class GANSDKPluginAndroid : MonoBehaviour
{
	static AndroidJavaClass _ganSdkUnity;
	/// <summary>
	/// Creates the Java class handle lazily on first use and caches it in _ganSdkUnity for every
	/// later call.
	/// </summary>
	static AndroidJavaClass GANSdkUnity {
		get {
			if (_ganSdkUnity == null) {
				_ganSdkUnity = new AndroidJavaClass("com.opa.os.sdk.GANSDKUnity");
				if (_ganSdkUnity == null) {
					Debug.LogError("GAN SDK could not be found.");
				}
			}
			return _ganSdkUnity;
		}
	}
	
	#region Unity-to-Android
	public static void registerWithPublisherID(string publisherId, string handlerClassname)
	{
		GANSdkUnity.CallStatic("registerWithPublisherID", publisherId, handlerClassname);
	}
	
	public static void startPrefetch()
	{
		GANSdkUnity.CallStatic("startPrefetch");
	}
	
	public static void playAdvertising()
	{
		GANSdkUnity.CallStatic("playAdvertising");
	}
	
	public static void clearCache()
	{
		GANSdkUnity.CallStatic("clearCache");
	}

	public static void EnableLogging(bool enable)
	{
		GANSdkUnity.CallStatic("EnableLogging", enable);
	}

	#endregion
}
