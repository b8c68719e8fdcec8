namespace Logging
{
    using App.Threading;

    /// <summary>
    /// State of one named asset load: its name, whether it succeeded (null while running) and the
    /// job it currently reports to.
    /// </summary>
    public abstract class AssetOperation
    {
        readonly string name;
        bool? succeeded;
        IStreamReader current;

        protected AssetOperation(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// The asset's name.
        /// </summary>
        public string A()
        {
            return name;
        }

        /// <summary>
        /// The key the job manager keeps the load under: the hash of its name.
        /// </summary>
        public int a()
        {
            return name.GetHashCode();
        }

        /// <summary>
        /// Whether the load succeeded; null while it runs.
        /// </summary>
        public bool? B()
        {
            return succeeded;
        }

        public void A(bool? value)
        {
            succeeded = value;
        }

        /// <summary>
        /// The job the load reports to.
        /// </summary>
        public IStreamReader b()
        {
            return current;
        }

        public void A(IStreamReader value)
        {
            current = value;
        }
    }
}
