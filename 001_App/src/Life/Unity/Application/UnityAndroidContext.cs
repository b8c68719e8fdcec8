/*
 * Supplies device and app details on Android by calling Java APIs through Unity's AndroidJavaClass
 * and AndroidJavaObject wrappers. Most members check the runtime platform and return empty, null
 * or the base class result elsewhere, and several swallow Java exceptions to return those same
 * fallbacks. Package, version and signature data come from the PackageManager of the application
 * context fetched from UnityPlayer.currentActivity. Logging goes to a native library, and
 * OpenMarket launches a store page with a VIEW intent.
 */
namespace Life.Unity.Application
{
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using UnityEngine;
    [Obfuscation(Exclude = true)]
    class UnityAndroidContext : UnityApplicationContextBase, Life.Model.IApplicationContext
    {
        /// <summary>
        /// Entry point in the NativeUtils native library; level takes Android log priorities, as
        /// chosen in DoNativeLog.
        /// </summary>
        [DllImport("NativeUtils", EntryPoint = "NativeLog")]
        private static extern void NativeLog(int level, string tag, string message);

        /// <summary>
        /// internal selects the app's private files directory from getFilesDir, otherwise Unity's
        /// persistentDataPath; any exception yields an empty string.
        /// </summary>
        protected override string GetPersistentDataPath(bool @internal)
        {
            try
            {
                if (@internal)
                {
                    using (var activityContext = GetApplicationContext())
                    using (var filesDir = activityContext.Call<AndroidJavaObject>("getFilesDir"))
                    {
                        return filesDir.Call<string>("getAbsolutePath");
                    }
                }
                else
                {
                    return Application.persistentDataPath;
                }
            }
            catch (Exception)
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns empty off Android; exceptions from the Java calls are not caught here, unlike in
        /// GetApplicationLabel.
        /// </summary>
        public string GetPackageName()
        {
            if (RuntimePlatform.Android == Application.platform)
            {
                using (var activityContext = GetApplicationContext())
                using (var packageManager = activityContext.Call<AndroidJavaObject>("getPackageManager"))
                {
                    return activityContext.Call<string>("getPackageName");
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns null off Android, when the label is null, or when any Java call throws; the
        /// label comes back as a Java object and toString turns it into text.
        /// </summary>
        public string GetApplicationLabel()
        {
            if (RuntimePlatform.Android == Application.platform)
            {
                try
                {
                    using (var activityContext = GetApplicationContext())
                    using (var stringID = activityContext.Call<AndroidJavaObject>("getApplicationInfo"))
                    using (var packageManager = activityContext.Call<AndroidJavaObject>("getPackageManager"))
                    {
                        AndroidJavaObject @object = packageManager.Call<AndroidJavaObject>("getApplicationLabel", stringID);
                        if (@object != null)
                        {
                            string objectString = @object.Call<string>("toString");
                            return objectString;
                        }
                    }
                }
                catch
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Language code of the JVM's default Locale, such as en; null off Android or if the call
        /// throws.
        /// </summary>
        protected override string GetLanguage()
        {
            if (RuntimePlatform.Android != Application.platform)
            {
                return null;
            }

            try
            {
                using (AndroidJavaClass cls_Locale = new AndroidJavaClass("java.util.Locale"))
                using (AndroidJavaObject locale = cls_Locale.CallStatic<AndroidJavaObject>("getDefault"))
                {
                    return locale.Call<string>("getLanguage");
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Country code of the default Locale, such as US; null off Android or on failure.
        /// </summary>
        protected override string GetCountry()
        {
            if (RuntimePlatform.Android != Application.platform)
            {
                return null;
            }

            try
            {
                using (AndroidJavaClass cls_Locale = new AndroidJavaClass("java.util.Locale"))
                using (AndroidJavaObject locale = cls_Locale.CallStatic<AndroidJavaObject>("getDefault"))
                {
                    return locale.Call<string>("getCountry");
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Port takes versionCode, Host takes versionName and ApiKey takes the signature hash. If a
        /// step throws, fields set before it keep their values and the rest keep their defaults,
        /// and that partly filled object is still returned.
        /// </summary>
        public override global::Core.ClientSettings GetVersion()
        {
            if (RuntimePlatform.Android == Application.platform)
            {
                global::Core.ClientSettings version = new global::Core.ClientSettings();
                try
                {
                    if (RuntimePlatform.Android == Application.platform)
                    {
                        using (var packageInfo = GetPackageInfo())
                        {
                            version.Port = packageInfo.Get<int>("versionCode");
                            version.Host = packageInfo.Get<string>("versionName");
                            version.ApiKey = GetApplicationSignatureHash();
                        }
                    }
                }
                catch { }
                return version;
            }
            else
            {
                return base.GetVersion();
            }
        }

        #region Application Context

        /// <summary>
        /// The returned Java object belongs to the caller, which should dispose it as the using
        /// blocks here do.
        /// </summary>
        private static AndroidJavaObject GetApplicationContext()
        {
            using (var activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var currentActivity = activity.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                return currentActivity.Call<AndroidJavaObject>("getApplicationContext");
            }
        }

        private static string GetApkPath()
        {
            AndroidJavaObject activityContext = GetApplicationContext();
            return activityContext.Call<string>("getPackageCodePath");
        }

        /// <summary>
        /// Flag 0 asks for basic package info; the package name is fetched as a Java object so it
        /// can be passed straight back to getPackageInfo. The caller disposes the result.
        /// </summary>
        private static AndroidJavaObject GetPackageInfo()
        {
            using (var activityContext = GetApplicationContext())
            using (var packageManager = activityContext.Call<AndroidJavaObject>("getPackageManager"))
            using (var packageName = activityContext.Call<AndroidJavaObject>("getPackageName"))
            {
                AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, 0);
                return packageInfo;
            }
        }

        /// <summary>
        /// Flag 64 is PackageManager.GET_SIGNATURES, which fills the signatures array. Exceptions
        /// are not caught here; GetVersion catches them.
        /// </summary>
        public static string GetApplicationSignatureHash()
        {
            using (var activityContext = GetApplicationContext())
            using (var packageManager = activityContext.Call<AndroidJavaObject>("getPackageManager"))
            using (var packageName = activityContext.Call<AndroidJavaObject>("getPackageName"))
            using (var packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, 64))
            {
                var certificates = packageInfo.Get<AndroidJavaObject[]>("signatures");
                using (var cert = new System.IO.MemoryStream())
                using (var writer = new System.IO.StreamWriter(cert))
                {
                    // Each signature's hex text is written in array order with no separator, so
                    // two certificates produce one concatenated string; each Java certificate
                    // object is disposed after use.
                    foreach (var certificate in certificates)
                    {
                        writer.Write(certificate.Call<string>("toCharsString"));
                        certificate.Dispose();
                    }

                    // Flushing moves the writer's buffered text into the stream and rewinding lets
                    // App.Core.Checksum.A read it from the start; without either step it would see
                    // an empty or partial stream.
                    writer.Flush();
                    cert.Position = 0;

                    return global::App.Core.Checksum.A(cert);
                }
            }
        }

        /// <summary>
        /// Reads the applicationInfo field of basic package info; the caller disposes the result.
        /// </summary>
        private static AndroidJavaObject GetApplicationInfo()
        {
            using (var packageInfo = GetPackageInfo())
            {
                AndroidJavaObject applicationInfo = packageInfo.Get<AndroidJavaObject>("applicationInfo");
                return applicationInfo;
            }
        }

        /// <summary>
        /// Returns the advertising ID only when the user has not limited ad tracking; limited
        /// tracking or any exception gives an empty string.
        /// </summary>
        public string GetAdvertiserId()
        {
            try
            {
                using (var androidCall = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using (var ac = androidCall.GetStatic<AndroidJavaObject>("currentActivity"))
                using (AndroidJavaClass androidCal = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient"))
                using (AndroidJavaObject adInfo = androidCal.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", ac))
                {
                    if (!adInfo.Call<bool>("isLimitAdTrackingEnabled"))
                    {
                        return adInfo.Call<string>("getId");
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
            }
            catch { }
            return string.Empty;
        }
        #endregion Application Context

        public override void DoNativeLog(string message, Logging.LogLevel level, DateTime timeStamp)
        {
            if (RuntimePlatform.Android == Application.platform)
            {
                // Android log priorities run from 2, verbose, to 6, error. The checks run from
                // Error down and the first bound the level reaches sets the priority; a level
                // below Debug keeps 2.
                int nativeLevel = 2;

                if (level >= Logging.LogLevel.Error)
                {
                    nativeLevel = 6; // ERROR
                }
                else if (level >= Logging.LogLevel.Warn)
                {
                    nativeLevel = 5; // WARN
                }
                else if (level >= Logging.LogLevel.Info)
                {
                    nativeLevel = 4; // INFO
                }
                else if (level >= Logging.LogLevel.Debug)
                {
                    nativeLevel = 3; // DEBUG
                }

                // Every message uses the tag Native.
                NativeLog(nativeLevel, "Native", message);
            }
            else
            {
                base.DoNativeLog(message, level, timeStamp);
            }
        }

        public void OpenMarket(string referrer)
        {
            if (RuntimePlatform.Android == Application.platform)
            {
                string uri;

                if (!IsAmazon)
                {
                    uri = string.Format("market://details?id={0}&referrer={1}", GetPackageName(), referrer);
                }
                else
                {
                    uri = string.Format("http://www.amazon.com/gp/mas/dl/android?p={0}", GetPackageName());
                }

                using (var androidCall = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using (var ac = androidCall.GetStatic<AndroidJavaObject>("currentActivity"))
                using (var intent = new AndroidJavaObject("android.content.Intent", "android.intent.action.VIEW")) {
                    using (var uriClass = new AndroidJavaClass("android.net.Uri"))
                    {
                        intent.Call<AndroidJavaObject>("setData", uriClass.CallStatic<AndroidJavaObject>("parse", uri));
                        ac.Call("startActivity", intent);
                    }
                }
            }
        }

        /// <summary>
        /// Null until IsAmazon is first read, then holds the cached answer for the rest of the
        /// process.
        /// </summary>
        private static bool? isAmazon;

        private static bool IsAmazon
        {
            get
            {
                // Computed once: true when reading Build.MANUFACTURER completes, false when the
                // Java access throws.
                if(!isAmazon.HasValue)
                {
                    try
                    {
                        using (var androidCall = new AndroidJavaClass("android.os.Build"))
                        {
                            androidCall.GetStatic<string>("MANUFACTURER");
                        }
                        isAmazon = true;
                    }
                    catch
                    {
                        isAmazon = false;
                    }
                }

                return isAmazon.Value;
            }
        }
    }
}
