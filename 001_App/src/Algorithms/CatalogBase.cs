namespace Algorithms
{
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// Catalogue that answers from a list of texts per key: the singular at index 0 and the plural
    /// at index 1, or from a separate plural lookup.
    /// </summary>
    public abstract class CatalogBase : ResourceCatalog
    {
        protected CatalogBase(CultureInfo culture) : base(culture) { }

        protected abstract IList<string> FindTranslation(string key, bool ignoreCase);

        protected abstract string FindPluralTranslation(string key, bool ignoreCase);

        public override string GetString(string key)
        {
            IList<string> texts = FindTranslation(key, false);
            return null != texts && 0 < texts.Count ? texts[0] : null;
        }

        public override string GetString(string key, long count)
        {
            IList<string> texts = FindTranslation(key, false);
            if (null == texts || 0 == texts.Count)
                return null;
            if (1 == count)
                return texts[0];

            string plural = 1 < texts.Count ? texts[1] : FindPluralTranslation(key, false);
            return null != plural ? plural : texts[0];
        }

        public override bool Contains(string key)
        {
            return null != FindTranslation(key, false);
        }
    }
}
