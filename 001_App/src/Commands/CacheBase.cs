using System;

namespace Commands
{
	/// <summary>
	/// Base of the modules the loader holds (UnityLoader.AddModule). A module registers its
	/// handlers and services with the host in its constructor and removes them in the Dispose of
	/// the IDisposable it implements; Dispose here runs that one.
	/// </summary>
	public abstract class CacheBase
	{
		public void Dispose()
		{
			IDisposable module = this as IDisposable;

			if (null != module)
			{
				module.Dispose();
			}
		}
	}
}
