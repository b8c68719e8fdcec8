using System;

namespace Life.Model
{
    /// <summary>
    /// What the game asks of the platform it runs on: paths, locale, version, identity, the
    /// native log and the market.
    /// </summary>
    public interface IApplicationContext
    {
        string GetPersistentDataPath();

        /// <summary>
        /// The device locale, or defaultLocale when it cannot be read.
        /// </summary>
        string GetLocale(string defaultLocale);

        global::Core.ClientSettings GetVersion();

        string GetUniqueId();

        string GetPackageName();

        string GetApplicationLabel();

        string GetAdvertiserId();

        void DoNativeLog(string message, global::Logging.LogLevel level, DateTime timeStamp);

        void OpenMarket(string referrer);
    }
}
