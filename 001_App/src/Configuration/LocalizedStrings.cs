/*
 * Holds six text fields; ToString uses only summary, caption and title, in that order, with the
 * same Messages2 format as QueuedBrickItem.
 */
namespace Configuration
{
    using Text2;

    public sealed class LocalizedStrings
    {
        public string title;
        public string description;
        public string summary;
        public string note;
        public string caption;
        public string footer;

        public override string ToString()
        {
            return string.Format(Messages2.FY(), this.summary, this.caption, this.title);
        }
    }
}
