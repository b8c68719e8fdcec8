/*
 * Builds item records from loosely typed dictionaries, one record per dictionary. FromRecords
 * walks a list and hands each entry to the constructor. The constructor copies only the keys it
 * finds, takes every key name from a Messages2 accessor, and converts numeric entries by parsing
 * their text. Absent keys leave a field at its default: null text, zero Amount and ItemState.None.
 */
namespace FacebookIntegration
{
    using Text2;
    using System.Collections.Generic;

    public class ItemRecord2
    {
        private string identifier;
        private string name;
        private string description;
        private string category;
        private string reference;
        private long amount;
        private ItemState kind;
        private string region;
        private string note;
        private string location;

        /// <summary>
        /// The foreach casts each element to Dictionary&lt;string, object&gt;, so an element of any
        /// other type throws InvalidCastException. A null element reaches the constructor and
        /// yields a record with every field at its default.
        /// </summary>
        public static List<ItemRecord2> FromRecords(List<object> o)
        {
            List<ItemRecord2> p = new List<ItemRecord2>();
            foreach (Dictionary<string, object> q in o)
            {
                p.Add(new ItemRecord2(q));
            }
            return p;
        }

        /// <summary>
        /// A null dictionary is accepted and leaves all fields at their defaults. Most text fields
        /// are read with ToString, so any value type works there, but Reference uses an as-cast, so
        /// a non-string value becomes null.
        /// </summary>
        public ItemRecord2(Dictionary<string, object> o)
        {
            if (o != null)
            {
                if (o.ContainsKey(Messages2.Qk()))
                {
                    this.Identifier = o[Messages2.Qk()].ToString();
                }
                if (o.ContainsKey(Messages2.QL()))
                {
                    this.Name = o[Messages2.QL()].ToString();
                }
                if (o.ContainsKey(Messages2.Ql()))
                {
                    this.Description = o[Messages2.Ql()].ToString();
                }
                if (o.ContainsKey(Messages2.QM()))
                {
                    this.Category = o[Messages2.QM()].ToString();
                }
                if (o.ContainsKey(Messages2.cc()))
                {
                    this.Reference = o[Messages2.cc()] as string;
                }
                if (o.ContainsKey(Messages2.Qm()))
                {
                    // Amount is parsed from the value's text, so a boxed int, a long or a numeric
                    // string all work: an int 42 becomes "42", then 42L, while text such as "12.5"
                    // throws FormatException.
                    this.Amount = long.Parse(o[Messages2.Qm()].ToString());
                }
                if (o.ContainsKey(Messages2.QN()))
                {
                    // The enum cast does not check the range: a stored 2 gives Closed, but a
                    // stored 7 gives an ItemState with no named member.
                    this.Kind = (ItemState) int.Parse(o[Messages2.QN()].ToString());
                }
                if (o.ContainsKey(Messages2.Qn()))
                {
                    this.Region = o[Messages2.Qn()].ToString();
                }
                if (o.ContainsKey(Messages2.QK()))
                {
                    this.Note = o[Messages2.QK()].ToString();
                }
                if (o.ContainsKey(Messages2.QO()))
                {
                    this.Location = o[Messages2.QO()].ToString();
                }
            }
        }

        /// <summary>
        /// Fills the Messages2.Qo() format with nine values in this order; Amount is not among
        /// them.
        /// </summary>
        public override string ToString() => 
            string.Format(Messages2.Qo(), new object[] { this.Identifier, this.Name, this.Description, this.Category, this.Region, this.Kind, this.Note, this.Reference, this.Location });

        public string Identifier
        {
            get { return this.identifier; }
            set { this.identifier = value; }
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        public string Category
        {
            get { return this.category; }
            set { this.category = value; }
        }

        public string Reference
        {
            get { return this.reference; }
            set { this.reference = value; }
        }

        public long Amount
        {
            get { return this.amount; }
            set { this.amount = value; }
        }

        public ItemState Kind
        {
            get { return this.kind; }
            set { this.kind = value; }
        }

        public string Region
        {
            get { return this.region; }
            set { this.region = value; }
        }

        public string Note
        {
            get { return this.note; }
            set { this.note = value; }
        }

        public string Location
        {
            get { return this.location; }
            set { this.location = value; }
        }

        /// <summary>
        /// None is 0, so it is also the value when the kind key is absent.
        /// </summary>
        public enum ItemState
        {
            None = 0,
            Active = 1,
            Closed = 2
        }
    }
}
