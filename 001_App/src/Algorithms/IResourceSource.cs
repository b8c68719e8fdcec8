namespace Algorithms
{
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// Source of message catalogues, one per culture, and of the default (untranslated) texts.
    /// </summary>
    public interface IResourceSource
    {
        ResourceCatalog LoadCatalog(CultureInfo culture);

        IDictionary<string, string> GetMessages();
    }
}
