/*
 * Loads TextAsset resources from fixed Messages2 paths into three runtime stores. The first pairs
 * names with texts and resolves them into ReportOptions. The second gathers raw bytes into a
 * catalog wrapped by a Localizer. The third stores numerically named texts in a CacheStore under
 * one key. Each method lists every TextAsset under its path with Resources.LoadAll and casts the
 * results to TextAsset.
 */
using Algorithms;
using Configuration;
using Core;
using Sessions;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Messages2 = Text2.Messages2;

namespace App.Scenes
{
    public static partial class ResourceLoader
    {
        /// <summary>
        /// Asset names become dictionary keys, so two assets with the same name make Add throw.
        /// Finding no assets throws PageSaveException with the path in its message. Only a
        /// non-empty dictionary reaches ReportOptions, which is built from objectFactory and then
        /// filled by ResolveReferences.
        /// </summary>
        public static ReportOptions LoadBundle(uint objectFactory)
        {
            var loadPath = Messages2.Je();
            var resources = Resources.LoadAll(loadPath, typeof(TextAsset));
            var dictionary = new Dictionary<string, string>();
            foreach (var ite in resources)
            {
                var textAssetItem = (TextAsset)ite;
                dictionary.Add(textAssetItem.name, textAssetItem.text);
            }
            if (dictionary.Count == 0)
            {
                throw new PageSaveException(string.Format(Messages2.JF(), loadPath));
            }
            ReportOptions options = new ReportOptions(objectFactory);
            ReferenceResolver.ResolveReferences(options, dictionary);
            return options;
        }

        /// <summary>
        /// Unlike LoadBundle, an empty folder is not an error here: the Localizer then gets an
        /// empty catalog as its single source.
        /// </summary>
        public static Localizer LoadByteBundle()
        {
            var loadPath = Messages2.Jf();
            var resources = Resources.LoadAll(loadPath, typeof(TextAsset));
            var parameterSet = new LocalizedMessageCatalog();
            foreach (var ite in resources)
            {
                var textAssetItem = (TextAsset)ite;
                parameterSet.AddCatalogBytes(textAssetItem.name, textAssetItem.bytes);
            }

            return new Localizer(new IResourceSource[] { parameterSet });
        }

        public static CacheStore LoadConfigTable()
        {
            var dictionary = new Dictionary<long, string>();
            var resources = Resources.LoadAll(Messages2.JG(), typeof(TextAsset));
            // Every asset name must parse as a long, or long.Parse throws. Names such as 7 and 07
            // parse to the same key, so the second Add below throws.
            var selectItem = Enumerables.b<TextAsset, long>(Enumerables.B<TextAsset>(resources), o => long.Parse(o.name));

            foreach (var textData in selectItem)
            {
                dictionary.Add(long.Parse(textData.name), textData.text);
            }

            CacheStore store = new CacheStore();
            store.StoreAll(Messages2.Jg(), dictionary);

            return store;
        }
    }

}
