namespace Algorithms
{
    using System.Globalization;

    /// <summary>
    /// Messages of one culture. The lookups return null for a key the catalogue does not hold.
    /// </summary>
    public abstract class ResourceCatalog
    {
        readonly CultureInfo culture;

        protected ResourceCatalog(CultureInfo culture)
        {
            this.culture = culture;
        }

        public CultureInfo GetCulture()
        {
            return culture;
        }

        public abstract string GetString(string key);

        /// <summary>
        /// The singular text for a count of 1, otherwise the plural text when there is one.
        /// </summary>
        public abstract string GetString(string key, long count);

        public abstract bool Contains(string key);
    }
}
