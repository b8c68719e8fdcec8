namespace Views
{
    /// <summary>
    /// Callers use GetArea/SetArea; the protected float[] Area exists only as the serialized form.
    /// </summary>
    public class FrameArea: App.Actions.AssetBase
    {
        #region VARIABLE

        private ushort duration;

        private Common2.AreaRect area;

        #endregion

        #region PROPERTY

        /// <summary>
        /// Duration of the frame.
        /// </summary>
        [Behaviors.JsonMember(PropertyName = "duration", Required = Behaviors.RequiredMode.cN)]
        public ushort Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        /// <summary>
        /// Area of the frame in the atlas.
        /// </summary>
        [Behaviors.JsonMember(PropertyName = "area", Required = Behaviors.RequiredMode.cN)]
        protected float[] Area
        {
            get { return (float[])GetArea(); }
            // The JSON form is four floats passed to AreaRect in array order. A shorter array
            // throws IndexOutOfRangeException, and extra elements are dropped.
            set { SetArea(new Common2.AreaRect(value[0], value[1], value[2], value[3])); }
        }

        /// <summary>
        /// Area of the frame in the atlas.
        /// </summary>
        public Common2.AreaRect GetArea()
        {
            return area;
        }

        /// <summary>
        /// Area of the frame in the atlas.
        /// </summary>
        public void SetArea(Common2.AreaRect value)
        {
            area = value;
        }

        #endregion

        /// <summary>
        /// Serialization only!
        /// </summary>
        public FrameArea()
        {
        }
    }

}
