/*
 * Builds a BackgroundLoader from the injected factory when GetSettings runs, passing itself as the
 * session; the loader's constructor starts the asset load.
 */
namespace Features
{
	using System;
	using App.Scenery;
	using Views;
	using Nodes;

	public sealed class SceneBootstrap : ViewMediator<SceneBootstrap>
	{
		#region 私有成员

		readonly Func<ISession, BackgroundLoader> factory;

		#endregion

		#region 构造

		public SceneBootstrap(Func<ISession, BackgroundLoader> o)
		{
			factory = o;
		}

		#endregion

		#region 重写

		public override void GetSettings()
		{
			factory((ISession)this);
		}

		public override void GetContext()
		{
		}

		#endregion
	}
}
