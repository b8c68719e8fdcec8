/*
 * Supplies app-wide values for a Unity app: a persistent data path, a locale string, client
 * settings, a device id and native log output. Subclasses provide the platform lookups for the
 * data path, language and country. The data path and unique id are cached in static fields and in
 * PlayerPrefs, so later calls and sessions reuse earlier results.
 */
using System;
using System.Globalization;

namespace Life.Unity.Application
{
    [System.Reflection.Obfuscation(Exclude = true)]
    internal abstract class UnityApplicationContextBase
    {
        private const string preferenceKeyUniqueId = "_applicationUniqueId";
        private const string preferenceKeyPersistentDataPathCache = "_applicationPersistentDataPath";

        private static readonly global::Behaviors.Serializer serializer = new global::Behaviors.Serializer(null);

        /// <summary>
        /// These fields are static, so the cached values are shared by every instance of any
        /// subclass.
        /// </summary>
        private static string uniqueId;
        private static string persistentDataPath;

        protected abstract string GetPersistentDataPath(bool @internal);

        protected abstract string GetLanguage();

        protected abstract string GetCountry();

        public string GetPersistentDataPath()
        {
            // On iOS the path is looked up on every call, and neither cache is used.
            if (UnityEngine.RuntimePlatform.IPhonePlayer == UnityEngine.Application.platform)
            {
                return GetPersistentDataPath(false);
            }

            if (string.IsNullOrEmpty(persistentDataPath))
            {
                PersistentPathCache cache;

                try
                {
                    string stored = UnityEngine.PlayerPrefs.GetString(global::Text2.Messages2.jH());
                    cache = serializer.DeserializeTyped<PersistentPathCache>(stored, null);
                }
                catch
                {
                    cache = new PersistentPathCache();
                }

                // A stored path is re-checked against the source it came from: mode Internal asks
                // for the internal path, and any other mode asks for the external one. A different
                // non-empty answer replaces the stored path; a failure or an empty answer keeps
                // it.
                if (!string.IsNullOrEmpty(cache.path))
                {
                    try
                    {
                        string current = GetPersistentDataPath((int)PersistentPathCache.PathSource.Internal == cache.mode);

                        if (!string.IsNullOrEmpty(current) && string.Compare(current, cache.path) != 0)
                        {
                            cache.path = current;
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // With nothing stored, external storage is tried first, and internal storage
                    // only if external yields an empty path. For example, if external returns
                    // empty and internal returns a path, mode becomes Internal and that path is
                    // cached.
                    try
                    {
                        cache.path = GetPersistentDataPath(false);
                        cache.mode = (int)PersistentPathCache.PathSource.External;

                        if (string.IsNullOrEmpty(cache.path))
                        {
                            cache.path = GetPersistentDataPath(true);
                            cache.mode = (int)PersistentPathCache.PathSource.Internal;
                        }
                    }
                    catch
                    {
                    }

                    // With no path from either source there is nothing to cache, so the call
                    // throws instead of returning an empty path.
                    if (string.IsNullOrEmpty(cache.path))
                    {
                        throw new global::Algorithms.PageLoadException(global::Text2.Messages2.jh());
                    }
                }

                persistentDataPath = cache.path;

                // Saving is best effort. If it fails, the path is still returned, but a later
                // session may have to look it up again.
                try
                {
                    string data = serializer.Serialize(cache);
                    UnityEngine.PlayerPrefs.SetString(global::Text2.Messages2.jH(), data);
                    UnityEngine.PlayerPrefs.Save();
                }
                catch
                {
                }
            }

            return persistentDataPath;
        }

        public string GetLocale(string defaultLocale)
        {
            string language = GetLanguage();
            string country = GetCountry();

            // An empty language or country falls back to defaultLocale, even when the other one is
            // set.
            if (string.IsNullOrEmpty(language) || string.IsNullOrEmpty(country))
            {
                return defaultLocale;
            }

            // A language value longer than three characters is returned as it is, and country is
            // ignored. For example, language en with country US goes through the format string
            // with both, while a seven-character language is returned alone.
            if (language.Length > 3)
            {
                return language;
            }

            return string.Format(global::Text2.Messages2.dC(), language, country);
        }

        public virtual global::Core.ClientSettings GetVersion()
        {
            global::Core.ClientSettings settings = new global::Core.ClientSettings
            {
                Port = 190,
                ApiKey = string.Empty,
                Host = global::Text2.Messages2.jI()
            };
            return settings;
        }

        public string GetUniqueId()
        {
            // The first non-empty id is stored in PlayerPrefs and reused. If any step throws, the
            // device identifier is returned without being cached.
            try
            {
                if (string.IsNullOrEmpty(uniqueId))
                {
                    uniqueId = UnityEngine.PlayerPrefs.GetString(global::Text2.Messages2.ji());

                    if (string.IsNullOrEmpty(uniqueId))
                    {
                        uniqueId = UnityEngine.SystemInfo.deviceUniqueIdentifier;
                        UnityEngine.PlayerPrefs.SetString(global::Text2.Messages2.ji(), uniqueId);
                        UnityEngine.PlayerPrefs.Save();
                    }
                }

                return uniqueId;
            }
            catch
            {
                return UnityEngine.SystemInfo.deviceUniqueIdentifier;
            }
        }

        public virtual void DoNativeLog(string message, global::Logging.LogLevel level, DateTime timeStamp)
        {
            // Invariant culture keeps the time stamp's text the same whatever the device culture.
            string line = string.Format(CultureInfo.InvariantCulture, global::Text2.Messages2.jJ(), new object[] { timeStamp, message });

            // Levels at or above Error go to LogError, levels at or above Warn go to LogWarning,
            // and all lower levels go to Log.
            if (level >= global::Logging.LogLevel.Error)
            {
                UnityEngine.Debug.LogError(line);
                return;
            }

            if (level >= global::Logging.LogLevel.Warn)
            {
                UnityEngine.Debug.LogWarning(line);
                return;
            }

            UnityEngine.Debug.Log(line);
        }

        /// <summary>
        /// Stored in PlayerPrefs through the serializer under short member names. mode holds a
        /// PathSource value as an int; a new cache starts with mode 0 and a null path.
        /// </summary>
        private sealed class PersistentPathCache
        {
            [global::Behaviors.JsonMember("s")]
            public int mode;

            [global::Behaviors.JsonMember("p")]
            public string path;

            public enum PathSource : int
            {
                None = 0,
                Internal = 1,
                External = 2,
            }
        }
    }
}
