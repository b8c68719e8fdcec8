/*
 * Offers the same static calls as the Android plugin but answers each with a failure message
 * instead of doing work. Registration looks up the named GameObject, keeps it and sends it
 * onFailure, and later prefetch or play requests send it onNoAd.
 */
using System.Reflection;
using UnityEngine;

[Obfuscation(Exclude = true)]
public class GANSDKPluginNotAvailable : MonoBehaviour
{
	/// <summary>
	/// Set only by registerWithPublisherID. While it stays null, startPrefetch and playAdvertising
	/// send nothing.
	/// </summary>
	private static GameObject handlerGameObject = null;

	#region Unity-to-Android
	public static void registerWithPublisherID(string publisherId, string handlerClassname)
	{
		handlerGameObject = GameObject.Find(handlerClassname);
		if (handlerGameObject != null) {
			handlerGameObject.SendMessage("onFailure", "GAN SDK not available");
		}
	}
	
	public static void startPrefetch()
	{
		if (handlerGameObject != null) {
			handlerGameObject.SendMessage("onNoAd", "GAN SDK not available");
		}
	}
	
	public static void playAdvertising()
	{
		if (handlerGameObject != null) {
			handlerGameObject.SendMessage("onNoAd", "GAN SDK not available");
		}
	}
	
	public static void clearCache()
	{
		// Do nothing
	}

	public static void EnableLogging(bool enable)
	{
	}

	#endregion
}
