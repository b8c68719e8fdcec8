namespace Algorithms
{
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// Looks messages up in the registered sources, first in the culture, then in its parents and
    /// the invariant culture. Loaded catalogues are cached until ClearCache. A key found nowhere
    /// is returned as its own text.
    /// </summary>
    public sealed class CatalogManager
    {
        readonly List<IResourceSource> sources = new List<IResourceSource>();
        readonly Dictionary<CultureInfo, List<ResourceCatalog>> cache = new Dictionary<CultureInfo, List<ResourceCatalog>>();
        readonly object syncRoot = new object();

        public void Register(IResourceSource source, string name)
        {
            lock (syncRoot)
            {
                sources.Add(source);
                cache.Clear();
            }
        }

        public void ClearCache()
        {
            lock (syncRoot)
                cache.Clear();
        }

        /// <summary>
        /// The default texts of all sources; an earlier source wins on a repeated key.
        /// </summary>
        public IDictionary<string, string> GetDefaultMessages()
        {
            Dictionary<string, string> messages = new Dictionary<string, string>();
            lock (syncRoot)
            {
                foreach (IResourceSource source in sources)
                {
                    foreach (KeyValuePair<string, string> pair in source.GetMessages())
                    {
                        if (!messages.ContainsKey(pair.Key))
                            messages.Add(pair.Key, pair.Value);
                    }
                }
            }
            return messages;
        }

        public string GetString(CultureInfo culture, string key)
        {
            foreach (ResourceCatalog catalog in Catalogs(culture))
            {
                string text = catalog.GetString(key);
                if (null != text)
                    return text;
            }
            return key;
        }

        public string GetString(CultureInfo culture, string key, long count)
        {
            foreach (ResourceCatalog catalog in Catalogs(culture))
            {
                string text = catalog.GetString(key, count);
                if (null != text)
                    return text;
            }
            return key;
        }

        public bool Contains(CultureInfo culture, string key)
        {
            foreach (ResourceCatalog catalog in Catalogs(culture))
            {
                if (catalog.Contains(key))
                    return true;
            }
            return false;
        }

        IEnumerable<ResourceCatalog> Catalogs(CultureInfo culture)
        {
            List<ResourceCatalog> result = new List<ResourceCatalog>();
            CultureInfo current = culture ?? CultureInfo.InvariantCulture;

            while (true)
            {
                result.AddRange(Load(current));
                if (current.Equals(CultureInfo.InvariantCulture))
                    break;
                current = current.Parent;
            }
            return result;
        }

        List<ResourceCatalog> Load(CultureInfo culture)
        {
            lock (syncRoot)
            {
                List<ResourceCatalog> catalogs;
                if (!cache.TryGetValue(culture, out catalogs))
                {
                    catalogs = new List<ResourceCatalog>();
                    foreach (IResourceSource source in sources)
                    {
                        ResourceCatalog catalog = source.LoadCatalog(culture);
                        if (null != catalog)
                            catalogs.Add(catalog);
                    }
                    cache.Add(culture, catalogs);
                }
                return catalogs;
            }
        }
    }
}
