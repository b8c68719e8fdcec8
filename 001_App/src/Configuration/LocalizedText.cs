/*
 * Holds three text parts, which ToString formats in primary, secondary, tertiary order.
 */
namespace Configuration
{
    using Text2;

    public sealed class LocalizedText
    {
        public string primary;
        public string secondary;
        public string tertiary;

        public override string ToString()
        {
            return string.Format(Messages2.Fx(), this.primary, this.secondary, this.tertiary);
        }
    }
}
