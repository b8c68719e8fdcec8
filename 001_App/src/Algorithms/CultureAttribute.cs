using System;
using System.Globalization;

namespace Algorithms
{
    /// <summary>
    /// Culture attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CultureAttribute : Attribute
    {
        /// <summary>
        /// Set once in the constructor; the setter is private, so the culture cannot change later.
        /// </summary>
        private CultureInfo culture;

        /// <summary>
        /// Gets the culture.
        /// </summary>
        /// <returns>The culture.</returns>
        public CultureInfo GetCulture()
        {
            return culture;
        }

        private void SetCulture(CultureInfo value)
        {
            culture = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CultureAttribute"/> class.
        /// </summary>
        /// <param name="culture">Culture.</param>
        public CultureAttribute(string culture)
        {
            // Attributes are built when read through reflection, so an unknown culture name throws
            // at that point, not at compile time.
            SetCulture(new CultureInfo(culture));
        }
    }
}
