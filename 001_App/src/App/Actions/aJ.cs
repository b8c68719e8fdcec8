namespace App.Actions
{
    /// <summary>
    /// Node of a navigation grid. A() is the node's index and a() the indexes of its linked
    /// nodes. For a path search b() holds the cost reached so far, set by a(int); B(int) stores
    /// the estimate to the goal and b(aJ) the node the path came from. Subclasses measure the
    /// steps between nodes.
    /// </summary>
    public abstract class aJ : IGridNode
    {
        private readonly int index;
        private int[] links = new int[0];
        private int cost;
        protected int estimate;
        protected aJ parent;

        protected aJ(int index)
        {
            this.index = index;
        }

        public int A()
        {
            return this.index;
        }

        public int[] a()
        {
            return this.links;
        }

        public void A(int[] links)
        {
            this.links = links;
        }

        public int b()
        {
            return this.cost;
        }

        public void a(int cost)
        {
            this.cost = cost;
        }

        public void B(int estimate)
        {
            this.estimate = estimate;
        }

        public void b(aJ parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Stores the estimate from this node to other.
        /// </summary>
        public abstract void UpdateCost(aJ other);

        public abstract int EstimatedCost(aJ other);

        /// <summary>
        /// Makes other this node's parent and takes the cost through it.
        /// </summary>
        public abstract void Relax(aJ other);

        int IGridNode.Index()
        {
            return this.A();
        }

        int[] IGridNode.Neighbors()
        {
            return this.a();
        }
    }
}
