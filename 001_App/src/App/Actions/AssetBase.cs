/*
 * Base for serialized asset records that adds two plain properties, mapped to the asset_name and
 * resolution keys; the frame, clip and level types shown here inherit it. Neither setter checks
 * its value.
 */
namespace App.Actions
{
    public class AssetBase: Game2.GameAsset
    {
        #region VARIABLE

        private string assetName;

        /// <summary>
        /// Resolution is an unsigned 16-bit value, ranging from 0 to 65535.
        /// </summary>
        private ushort resolution;

        #endregion

        #region PROPERTY

        /// <summary>
        /// Name of asset containing this animation.
        /// </summary>
        [Behaviors.JsonMember(PropertyName = "asset_name", Required = Behaviors.RequiredMode.cO)]
        public string AssetName
        {
            get { return assetName; }
            set { assetName = value; }
        }

        /// <summary>
        /// Default resolution.
        /// </summary>
        [Behaviors.JsonMember(PropertyName = "resolution", Required = Behaviors.RequiredMode.cO)]
        public ushort Resolution
        {
            get { return resolution; }
            set { resolution = value; }
        }

        #endregion
    }
}
