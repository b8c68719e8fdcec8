namespace App.Threading
{
    /// <summary>
    /// Handles the requests sent for the keys it is registered under (Logging.Command).
    /// </summary>
    public abstract class CommandHandler
    {
        private Logging.Command owner;

        /// <summary>
        /// The registry this handler was last registered with, or null before that; through it a
        /// handler sends further requests.
        /// </summary>
        public Logging.Command A()
        {
            return this.owner;
        }

        internal void SetOwner(Logging.Command registry)
        {
            this.owner = registry;
        }

        public abstract void A(IRequest request);
    }
}
