/*
 * Requests a far and a near layer asset from the session's store as soon as it is constructed.
 * When the load callback runs, it sizes, tiles and positions each loaded object according to which
 * marker its key contains. The z position comes from the depth range at 1 for the far layer and at
 * 0 for the near layer. It then attaches itself to the session.
 */
namespace App.Scenery
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using App.Core;
	using App.Scenes;
	using global::Views;

	/// <summary>
	/// 静态纹理加载完成后,初始化视野
	/// </summary>
	public sealed class BackgroundLoader : IPlayfieldListener
	{
		#region 私有成员

		readonly ISession session;
		readonly FloatRange depthRange;

		#endregion

		#region 构造

		/// <summary>
		/// The load starts only after both fields are assigned, so OnLoaded always sees the session
		/// and depth range.
		/// </summary>
		public BackgroundLoader(ISession o, FloatRange p)
		{
			session = o;
			depthRange = p;
			//--加载纹理
			session.GetName().Store().LoadAssets<UnityEngine.GameObject>(new[] { Text2.Messages2.FarLayerAsset(), Text2.Messages2.NearLayerAsset() },
				OnLoaded,
				null,
				true);
		}

		#endregion

		#region xx

		void OnLoaded(Dictionary<string, UnityEngine.GameObject> o, object[] p)
		{
			foreach (var item in o)
			{
				if (item.Key.Contains(Text2.Messages2.FarLayerMarker()))
				{
					item.Value.transform.localScale = new UnityEngine.Vector3(10f, 1f, 1f);
					// The texture scale matches the object's 10 by 1 stretch, so the texture spans
					// ten copies across rather than one wide copy.
					item.Value.renderer.material.mainTextureScale = new UnityEngine.Vector2(10f, 1f);
					item.Value.transform.localPosition = new UnityEngine.Vector3(0f, 0f, depthRange.Lerp(1f));
				}
				else if (item.Key.Contains(Text2.Messages2.NearLayerMarker()))
				{
					item.Value.transform.localScale = new UnityEngine.Vector3(10f, 5f, 1f);
					item.Value.renderer.material.mainTextureScale = new UnityEngine.Vector2(10f, 5f);
					item.Value.transform.localPosition = new UnityEngine.Vector3(0f, -79.95f, depthRange.Lerp(0f));
				}
				// This is set once per loaded item, always to the same value, so an empty result
				// dictionary leaves the camera unchanged.
				UnityEngine.Camera.main.farClipPlane = 3700f;
			}
			//--通知完成
			session.Attach(this);
		}

		#endregion
	}
}
