using System;
using System.Collections.Generic;

namespace Views
{
    /// <summary>
    /// Size and Position are serialized as float arrays through protected properties; other code
    /// reads them as Common2.Complex through the getters.
    /// </summary>
    public class SizedFrame: App.Actions.AssetBase
    {
        #region VARIABLE

        private Common2.Complex size;

        private Common2.Complex position;

        #endregion

        #region PROPERTY

        /// <summary>
        /// Size for the frame.
        /// </summary>
        [Behaviors.JsonMember(PropertyName = "size", Required = global::Behaviors.RequiredMode.cO)]
        protected float[] Size
        {
            get { return (float[])GetSize(); }
            // Reads value[0] and value[1] only. Fewer than two elements throws
            // IndexOutOfRangeException; extra elements are ignored.
            set { SetSize(new Common2.Complex(value[0], value[1])); }
        }

        /// <summary>
        /// Size for the frame.
        /// </summary>
        public Common2.Complex GetSize()
        {
            return size;
        }

        /// <summary>
        /// Size for the frame.
        /// </summary>
        public void SetSize(Common2.Complex value)
        {
            size = value;
        }

        /// <summary>
        /// Position of the frame.
        /// </summary>
        [Behaviors.JsonMember(PropertyName = "position", Required = global::Behaviors.RequiredMode.cN)]
        protected float[] Position
        {
            get { return (float[])GetPosition(); }
            // Same two-element rule as Size: only value[0] and value[1] are read.
            set { SetPosition(new Common2.Complex(value[0], value[1])); }
        }

        /// <summary>
        /// Position of the frame.
        /// </summary>
        public Common2.Complex GetPosition()
        {
            return position;
        }

        /// <summary>
        /// Position of the frame.
        /// </summary>
        public void SetPosition(Common2.Complex value)
        {
            position = value;
        }

        #endregion

        /// <summary>
        /// Serialization only!
        /// </summary>
        public SizedFrame()
        {
        }
    }
}

namespace AnimationData
{
    /// <summary>
    /// Inherits asset name, resolution, size and position; each entry in Frames carries its own
    /// duration and atlas area.
    /// </summary>
    public class AnimationClip2: Views.SizedFrame
    {
        #region VARIABLE

        private Views.FrameArea[] frames;

        #endregion

        #region PROPERTY

        /// <summary>
        /// Frames composing the animation.
        /// </summary>
        [Behaviors.JsonMember(PropertyName = "frames", Required = Behaviors.RequiredMode.cn)]
        public Views.FrameArea[] Frames
        {
            get { return frames; }
            set { frames = value; }
        }

        #endregion
    }
}

namespace Game2
{
	/// <summary>
	/// Public fields with no checks; any of them is null until assigned.
	/// </summary>
	public class SpriteRecord
	{
		public Common2.ClientConfig Sprite;

		public string SpriteName;

		public string SpritePath;
	}
}

namespace Nodes
{
	/// <summary>
	/// All element of an animation separated for resolution.
	/// </summary>
	public sealed class LevelSet: App.Actions.AssetBase
	{
        #region VARIABLE

		/// <summary>
		/// Keyed by int resolution; the contents are whatever the serializer built, so indexing a
		/// resolution that is absent throws KeyNotFoundException.
		/// </summary>
		private Dictionary<int, LevelInfo> levels;

        #endregion

        #region PROPERTY

		/// <summary>
		/// Resourse that can be loaded for each resolution. 
		/// </summary>
		[Behaviors.JsonMember(PropertyName = "levels", Required = Behaviors.RequiredMode.cO)]
		public Dictionary<int, LevelInfo> Levels
		{
			get { return levels; }
			set { levels = value; }
		}

        #endregion
	}

	/// <summary>
	/// The elements of the animation sprite for a specific resolutiom.
	/// </summary>
	public sealed class LevelInfo: App.Actions.AssetBase
	{
        #region VARIABLE

		private string thumbnail;

		/// <summary>
		/// Unlike LevelDetail, which lists only names, each sprite here carries its own asset and
		/// local position.
		/// </summary>
		private Game2.SpriteRef[] sprites;

        #endregion

        #region PROPERTY

		/// <summary>
		/// Thumbnail of the animation. 
		/// </summary>
		[Behaviors.JsonMember(PropertyName = "thumbnail", Required = Behaviors.RequiredMode.cO)]
		public string Thumbnail
		{
			get { return thumbnail; }
			set { thumbnail = value; }
		}

		/// <summary>
		/// Sprites used to compound the animation. 
		/// </summary>
		[Behaviors.JsonMember(PropertyName = "sprites", Required = Behaviors.RequiredMode.cN)]
		public Game2.SpriteRef[] Sprites
		{
			get { return sprites; }
			set { sprites = value; }
		}

        #endregion
	}
}

namespace Game2
{
	/// <summary>
	/// A section for each sprite used in a single atlas.
	/// </summary>
	public sealed class SpriteRef
	{
        #region VARIABLE

		private string asset;

		private string[] tags;

		/// <summary>
		/// Stored as Common2.Complex but serialized only through the private string property
		/// LocalPosition.
		/// </summary>
		private Common2.Complex localPosition;

        #endregion

        #region PROPERTY

		/// <summary>
		/// Reference to the asset.
		/// </summary>
		[Behaviors.JsonMember(PropertyName = "asset", Required = Behaviors.RequiredMode.cO)]
		public string Asset
        {
            get { return asset; }
            set { asset = value; }
        }

        /// <summary>
		/// Specified labels.
		/// </summary>
		[Behaviors.JsonMember(PropertyName = "tags", Required = Behaviors.RequiredMode.cn)]
		public string[] Tags
        {
            get { return tags; }
            set { tags = value; }
        }

        /// <summary>
		/// Local position inside the world. 
		/// </summary>
		[Behaviors.JsonMember(PropertyName = "local_position", Required = Behaviors.RequiredMode.cO)]
		private string LocalPosition
		{
			// Both components are formatted with the invariant culture, so the decimal point is
			// always '.'. It can't collide with the ',' the setter splits on.
			get { return string.Concat(Text2.Messages2.Cy(), GetLocalPosition().A().ToString(System.Globalization.NumberFormatInfo.InvariantInfo), Text2.Messages2.Jo(), GetLocalPosition().a().ToString(System.Globalization.NumberFormatInfo.InvariantInfo), Text2.Messages2.Cz()); }
			// Splits on ',' then drops the first character of the first part and the last
			// character of the second. The text therefore needs one wrapper character at each end.
			// Without a comma this throws IndexOutOfRangeException; parts after the second are
			// ignored.
			set { var v = value.Split(new char[] { ',' }); SetLocalPosition(new Common2.Complex(float.Parse(v[0].Substring(1), System.Globalization.NumberFormatInfo.InvariantInfo), float.Parse(v[1].Substring(0, v[1].Length - 1), System.Globalization.NumberFormatInfo.InvariantInfo))); }
		}

        public Common2.Complex GetLocalPosition()
        {
            return localPosition;
        }

        public void SetLocalPosition(Common2.Complex value)
        {
            localPosition = value;
        }

        #endregion
	}
}

namespace Nodes
{
	/// <summary>
	/// All element of an animation separated by resolution.
	/// </summary>
	public sealed class LevelCatalog: App.Actions.AssetBase
	{
        #region VARIABLE

		/// <summary>
		/// Same layout as LevelSet, but each LevelDetail holds sprite and animation names plus
		/// their tags instead of positioned sprites.
		/// </summary>
		private Dictionary<int, LevelDetail> levels;

        #endregion

        #region PROPERTY

		/// <summary>
		/// Resourse that can be loaded for each resolution. 
		/// </summary>
		[Behaviors.JsonMember(PropertyName = "levels", Required = Behaviors.RequiredMode.cO)]
		public Dictionary<int, LevelDetail> Levels
		{
			get { return levels; }
			set { levels = value; }
		}

        #endregion
	}

	/// <summary>
	/// The elements of the animation sprite for a specific resolutiom.
	/// </summary>
	public sealed class LevelDetail: App.Actions.AssetBase
	{
        #region VARIABLE

		private string thumbnail;

		private string[] sprites;

		private string[] animations;

		private Game2.NamedTags[] tags;

        #endregion

        #region PROPERTY

		/// <summary>
		/// Thumbnail of the animation. 
		/// </summary>
		[Behaviors.JsonMember(PropertyName = "thumbnail", Required = Behaviors.RequiredMode.cO)]
		public string Thumbnail
		{
			get { return thumbnail; }
			set { thumbnail = value; }
		}

		/// <summary>
		/// Sprites name used to compound the animation. 
		/// </summary>
		[Behaviors.JsonMember(PropertyName = "sprites", Required = Behaviors.RequiredMode.cO)]
		public string[] Sprites
		{
			get { return sprites; }
			set { sprites = value; }
		}

		/// <summary>
		/// Animation names used to compound the animation. 
		/// </summary>
		[Behaviors.JsonMember(PropertyName = "animations", Required = Behaviors.RequiredMode.cO)]
		public string[] Animations
		{
			get { return animations; }
			set { animations = value; }
		}

		/// <summary>
		/// Tags of the animations and elements. 
		/// </summary>
		[Behaviors.JsonMember(PropertyName = "tags", Required = Behaviors.RequiredMode.cn)]
		public Game2.NamedTags[] Tags
		{
			get { return tags; }
			set { tags = value; }
		}

        #endregion
	}
}

namespace Game2
{
	/// <summary>
	/// A section for each sprite and animation used in a single atlas.
	/// </summary>
	public sealed class NamedTags
	{
        #region VARIABLE

		private string name;

		private string[] tags;

        #endregion

        #region PROPERTY

		/// <summary>
		/// Name of the animation or element in the atlas.
		/// </summary>
		[Behaviors.JsonMember(PropertyName = "name", Required = Behaviors.RequiredMode.cO)]
		public string Name
        {
            get { return name; }
            set { name = value; }
        }

		/// <summary>
		/// Specified labels.
		/// </summary>
		[Behaviors.JsonMember(PropertyName = "tags", Required = Behaviors.RequiredMode.cO)]
		public string[] Tags
        {
            get { return tags; }
            set { tags = value; }
        }

        #endregion
	}
}
