namespace App.Actions
{

    /// <summary>
    /// Class DepthCalculator.
    /// </summary>
    public sealed class DepthCalculator : App.Views.IAnimationSink
    {

        #region Fields

        /// <summary>
        /// The depth range
        /// </summary>
        private readonly App.Core.FloatRange range;

        /// <summary>
        /// The draw depth in the middle of the range
        /// </summary>
        private readonly System.Single middleDepth;

        /// <summary>
        /// The Z offset
        /// </summary>
        private readonly System.Single offsetZ;

        /// <summary>
        /// The registered objects
        /// </summary>
        private readonly System.Collections.Generic.List<Game2.ButterflyBody> registered = new System.Collections.Generic.List<Game2.ButterflyBody>();

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DepthCalculator" /> class.
        /// </summary>
        /// <param name="range">The depth range.</param>
        /// <param name="offsetZ">The offset z.</param>
        public DepthCalculator(App.Core.FloatRange range, System.Single offsetZ)
        {
            this.range = range;
            // Midpoint of the range. Example: From 2 and To 10 give 6.
            middleDepth = range.From + (range.To - range.From) * 0.5f;
            this.offsetZ = offsetZ;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Adds the specified object.
        /// </summary>
        /// <param name="item">The object.</param>
        public void Bind(Game2.ButterflyBody item)
        {
            // The list accepts the same item twice; Unbind removes one occurrence per call.
            this.registered.Add(item);
        }

        /// <summary>
        /// Removes the specified object.
        /// </summary>
        /// <param name="item">The object.</param>
        public void Unbind(Game2.ButterflyBody item)
        {
            this.registered.Remove(item);
        }

        /// <summary>
        /// Calculates the draw depth of the specified object.
        /// </summary>
        /// <param name="item">The object.</param>
        /// <returns>The draw depth.</returns>
        public System.Single Measure(Game2.ButterflyBody item)
        {
            if (item is LifeViewMonoBehaviour.TileObjectDisplayObjectBase && (item as LifeViewMonoBehaviour.TileObjectDisplayObjectBase).GetModel() is AnimationData.TertiaryItem)
            {
                // TertiaryItem models always get the end of the range, ignoring offsetZ.
                return range.To;
            }
            else
            {
                // Shifts away from the midpoint by the item's combined values times offsetZ, with
                // no clamping to the range. Example: midpoint 6, offsetZ 0.01 and a combined value
                // of 150 give 4.5.
                return middleDepth - ((item.A().A() - item.A().B()) - item.b().B()) * offsetZ;
            }
        }

        #endregion Methods
    }
}
