/*
 * Supplies application details through Unity alone: Unity's persistentDataPath for both storage
 * choices, an empty package name, language and country, a label from Text2.Messages2.vS, the
 * device unique identifier as advertiser ID, and a log line in place of opening a store.
 */
namespace Life.Unity.Application
{
    using System.Reflection;
    using UnityEngine;

    [Obfuscation(Exclude = true)]
    class UnityDefaultContext : UnityApplicationContextBase, Life.Model.IApplicationContext
    {
        protected override string GetPersistentDataPath(bool @internal)
        {
            return Application.persistentDataPath;
        }

        public string GetPackageName()
        {
            return string.Empty;
        }

        public string GetApplicationLabel()
        {
            return Text2.Messages2.vS();
        }

        protected override string GetLanguage()
        {
            return string.Empty;
        }

        protected override string GetCountry()
        {
            return string.Empty;
        }

        public string GetAdvertiserId()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }

        public void OpenMarket(string referrer)
        {
            Log.Info("Send To Store : {0}", referrer);
        }
    }
}
