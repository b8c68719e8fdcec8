/*
 * Builds read-only item summaries from loosely typed dictionaries. FromRecords casts each list
 * element to a dictionary and passes it to the constructor, which copies the keys it finds and
 * takes every key name from a Messages2 accessor. The setters are private, so values are fixed
 * once the constructor returns.
 */
namespace FacebookIntegration
{
    using Text2;
    using System.Collections.Generic;

    public class ItemSummary
    {
        private string code;
        private string label;
        private string caption;
        private string link;
        private string text;
        private string footer;
        private long rank;

        /// <summary>
        /// A list element that is not a dictionary throws InvalidCastException. A null element
        /// makes the constructor throw on ContainsKey, since the constructor has no null check.
        /// </summary>
        public static List<ItemSummary> FromRecords(List<object> o)
        {
            List<ItemSummary> p = new List<ItemSummary>();
            foreach (Dictionary<string, object> q in o)
            {
                p.Add(new ItemSummary(q));
            }
            return p;
        }

        /// <summary>
        /// Text fields use as-casts, so a value that is not a string is stored as null rather than
        /// converted. Caption and Text read the same keys that ItemRecord2 uses for Reference and
        /// Description.
        /// </summary>
        public ItemSummary(Dictionary<string, object> o)
        {
            if (o.ContainsKey(Messages2.ht()))
            {
                this.Code = o[Messages2.ht()] as string;
            }
            if (o.ContainsKey(Messages2.Pq()))
            {
                this.Label = o[Messages2.Pq()] as string;
            }
            if (o.ContainsKey(Messages2.cc()))
            {
                this.Caption = o[Messages2.cc()] as string;
            }
            if (o.ContainsKey(Messages2.PQ()))
            {
                this.Link = o[Messages2.PQ()] as string;
            }
            if (o.ContainsKey(Messages2.Ql()))
            {
                this.Text = o[Messages2.Ql()] as string;
            }
            if (o.ContainsKey(Messages2.QP()))
            {
                this.Footer = o[Messages2.QP()] as string;
            }
            // Only a boxed long passes the as long? test: a boxed int 5 yields null, so Rank stays
            // 0 rather than becoming 5.
            if (o.ContainsKey(Messages2.Qp()) && (o[Messages2.Qp()] as long?).HasValue)
            {
                this.Rank = ((long?) o[Messages2.Qp()]).Value;
            }
        }

        /// <summary>
        /// Passes the six text values to the Messages2.QQ() format in this order; Rank is not among
        /// them.
        /// </summary>
        public override string ToString() => 
            string.Format(Messages2.QQ(), new object[] { this.Code, this.Label, this.Caption, this.Link, this.Text, this.Footer });

        public string Code
        {
            get { return this.code; }
            private set { this.code = value; }
        }

        public string Label
        {
            get { return this.label; }
            private set { this.label = value; }
        }

        public string Caption
        {
            get { return this.caption; }
            private set { this.caption = value; }
        }

        public string Link
        {
            get { return this.link; }
            private set { this.link = value; }
        }

        public string Text
        {
            get { return this.text; }
            private set { this.text = value; }
        }

        public string Footer
        {
            get { return this.footer; }
            private set { this.footer = value; }
        }

        public long Rank
        {
            get { return this.rank; }
            private set { this.rank = value; }
        }
    }
}
