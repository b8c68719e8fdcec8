using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using App.Threading;
using Logging;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TutorialSteps
{
	/// <summary>
	/// AssetBundle을 웹서버와 통신하여 AssetBundle과 동일한 형식으로 추상화 합니다. 로딩뿐만 아니라, 언로딩 및 세션정리에 대한 책임도 가지고 있습니다.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public class WebBundleLoader : AssetOperation, IAssetHandle
	{
		#region Internal

		private readonly int RetryAttemptCount;
		private string url;
		private WWW _www;
		private Object _object;
		private readonly List<IStreamReader> _observers = new List<IStreamReader>();
		private int _retryContinuousFailedCount;

		#region Accessor
		/// <summary>
		/// Gives 1 once the asset is held, the transfer progress while downloading, and 0 before
		/// any download.
		/// </summary>
		public float GetProgress()
		{
			if (null != this._object)
				return 1f;

			if (this._www != null)
				return this._www.progress;

			return 0f;
		}
		#endregion
		#endregion

		public WebBundleLoader(string entry, string url, int retryAttemptCount)
			: base(entry)
		{
			this.url = url;
			this.RetryAttemptCount = retryAttemptCount;
		}

		#region AssetBundleLoadLifeCycle
		/// <summary>
		/// [public] Begin the assetbundle loading process that includes downloads from a web server, from the file system.
		/// </summary>
		/// <param name="observer">the reader waiting for this bundle</param>
		public bool Start(IStreamReader observer)
		{
			// Only the first observer starts the download and becomes the current owner. Every
			// observer, the first included, joins the waiting list.
			if (null == base.b()) {
				base.A((bool?)false);
				this.DownloadAssetBundle().MoveNext();
				base.A(observer);
			}
			this._observers.Add(observer);
			return true;
		}

		/// <summary>
		/// Callers only call MoveNext once, which creates the request. Completion is detected by
		/// polling isDone in Update, not by resuming this iterator.
		/// </summary>
		private IEnumerator DownloadAssetBundle()
		{
			this._www = new WWW(this.url);
			yield return this._www;
		}

		internal Object GetAsset()
		{
			return this._object;
		}

		/// <summary>
		/// [public] 웹통신이 끝난 시점에 호출됩니다.
		/// </summary>
		public void Update(IStreamReader observer)
		{
			if (null == base.b())
				base.A(observer);
			// Only the current owner drives completion; calls from other observers return.
			if (observer != base.b())
				return;

			var completed = base.B();
			if (completed == false && null != this._www && this._www.isDone) {
				if (null != this._www.assetBundle && null != this._www.assetBundle.mainAsset) {
					base.A((bool?)true);
					this._object = this._www.assetBundle.mainAsset;
					// On success the bundle is released without unloading its objects, so the main
					// asset stays usable.
					this.UnloadAllAsChild(false);
					return;
				}
				// On failure with retries left, the bundle and all its objects are unloaded before
				// downloading again. With a limit of 1, the bundle is fetched at most twice.
				if (this.CanRetry()) {
					this.UnloadAllAsChild(true);
					this.RetryDownload();
					return;
				}
				// No retries are left, so the loader is marked complete with no asset.
				base.A((bool?)true);
				Log.Error(Life.Tag.Model, "version.json", this._www.url, this._www.error, this._www.bytesDownloaded, this._www.size, this.RetryAttemptCount);
				this._object = null;
				this.UnloadAllAsChild(false);
			}
		}

		public bool Release()
		{
			// Resources are released only after the asset has loaded and no observer is still
			// waiting.
			if (null != this._object && this._observers.Count == 0) {
				this.UnloadAllAsChild(false);
				this._object = null;
				this.url = null;
				base.A((bool?)false);
				return true;
			}

			return false;
		}

		private void UnloadAllAsChild(bool unloadAllLoadedObjects)
		{
			if (null != this._www) {
				var assetBundle = this._www.assetBundle;
				if (assetBundle)
					assetBundle.Unload(unloadAllLoadedObjects);
				this._www.Dispose();
				this._www = null;
			}
		}

		public bool Cancel(IStreamReader observer)
		{
			// When the owner finishes, ownership passes to the oldest waiting observer, or to
			// none.
			if (base.b() == observer) {
				this.RemovePending(observer);
				if (0 < this._observers.Count)
					base.A(this._observers[0]);
				else
					base.A((IStreamReader)null);
			}
			return this.Release();
		}

		public void RemovePending(IStreamReader observer)
		{
			this._observers.Remove(observer);
		}

		private bool CanRetry()
		{
			return this._retryContinuousFailedCount < RetryAttemptCount;
		}

		/// <summary>
		/// [private] Increment attempt count and download again.
		/// </summary>
		private void RetryDownload()
		{
			this._retryContinuousFailedCount++;
			DownloadAssetBundle().MoveNext();
		}
		#endregion

		string IAssetHandle.GetName()
		{
			return base.A();
		}
		int IAssetHandle.b()
		{
			return base.a();
		}
		bool? IAssetHandle.GetSucceeded()
		{
			return base.B();
		}
		void IAssetHandle.A(bool? value)
		{
			base.A(value);
		}
	}
}
