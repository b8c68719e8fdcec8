/*
 * Loads a prefab by name through an AssetLoader, then runs it through the shared AtlasFontCache so
 * its sprites and labels use cached atlases and fonts before the caller sees it. Load creates a
 * PrefabRequest with a new id, stores it in pendingRequests and starts the asset load.
 * OnPrefabsLoaded deactivates the loaded object and queues it as a cache batch, and
 * OnBatchCompleted drops the request and hands over the prefab. A request released before delivery
 * is locked, so a prefab that arrives afterwards is destroyed instead of passed on.
 */
using System;
using System.Collections.Generic;
using Algorithms;
using App.Scenes;
using App.Threading;
using App.Views;
using UnityEngine;

namespace Game2
{
	public static class PrefabLoader
	{
		/// <summary>
		/// Tracks one load from the asset request through the cache batch to the caller's callback.
		/// </summary>
		public class PrefabRequest : IPoolable
		{
			private long id;

			private Action<GameObject, object[]> callback;

			private object[] args;

			private AtlasFontCache cache;

			private IStreamReader handle;

			private AtlasFontCache.LoadBatch batch;

			private bool active;

			private bool locked;

			public long GetId()
			{
				return this.id;
			}

			private void SetId(long value)
			{
				this.id = value;
			}

			private Action<GameObject, object[]> GetCallback()
			{
				return this.callback;
			}

			private void SetCallback(Action<GameObject, object[]> value)
			{
				this.callback = value;
			}

			private object[] GetArgs()
			{
				return this.args;
			}

			private void SetArgs(object[] value)
			{
				this.args = value;
			}

			public AtlasFontCache GetCache()
			{
				return this.cache;
			}

			public void SetCache(AtlasFontCache value)
			{
				this.cache = value;
			}

			public IStreamReader GetHandle()
			{
				return this.handle;
			}

			public void SetHandle(IStreamReader value)
			{
				this.handle = value;
			}

			public AtlasFontCache.LoadBatch GetBatch()
			{
				return this.batch;
			}

			public void SetBatch(AtlasFontCache.LoadBatch value)
			{
				this.batch = value;
			}

			public bool IsActive()
			{
				return this.active;
			}

			private void SetActive(bool value)
			{
				this.active = value;
			}

			public bool IsLocked()
			{
				return this.locked;
			}

			private void SetLocked(bool value)
			{
				this.locked = value;
			}

			internal PrefabRequest(long requestId, Action<GameObject, object[]> onReady, object[] extraArgs)
			{
				this.SetId(requestId);
				this.SetCallback(onReady);
				this.SetArgs(extraArgs);
				this.SetActive(true);
				this.SetLocked(false);
			}

			/// <summary>
			/// While unlocked, marks the request inactive and invokes the callback with the prefab
			/// and the stored args. When locked, the prefab is destroyed so a cancelled load does
			/// not leave it behind.
			/// </summary>
			public void OnPrefabReady(GameObject prefab)
			{
				if (!this.IsLocked())
				{
					this.SetActive(false);
					if (this.GetCallback() != null)
					{
						this.GetCallback().Invoke(prefab, this.GetArgs());
						return;
					}
				}
				else
				{
					UnityEngine.Object.Destroy(prefab);
				}
			}

			/// <summary>
			/// Locks the request, then releases the cache batch if one was made; only before that
			/// point does it call ReadLine(true) on the load handle.
			/// </summary>
			public void Release()
			{
				this.SetActive(false);
				this.SetLocked(true);
				if (this.GetBatch() != null)
				{
					this.GetBatch().Release();
					return;
				}
				if (this.GetHandle() != null)
				{
					this.GetHandle().ReadLine(true);
				}
			}
		}

		/// <summary>
		/// Pre-incremented in Load, so the first request gets id 1.
		/// </summary>
		private static long lastId;

		private static readonly List<PrefabRequest> pendingRequests = new List<PrefabRequest>();

		private static bool IsWindowsPlatform
		{
			get
			{
				// True for the Windows player, the Windows web player and the Windows editor.
				return UnityEngine.Application.platform == RuntimePlatform.WindowsPlayer || UnityEngine.Application.platform == RuntimePlatform.WindowsWebPlayer || UnityEngine.Application.platform == RuntimePlatform.WindowsEditor;
			}
		}

		public static PrefabRequest Load(string name, Action<GameObject, object[]> callback, object[] args, AssetLoader host)
		{
			PrefabLoader.PrefabRequest request = new PrefabLoader.PrefabRequest(PrefabLoader.lastId += 1L, callback, args);
			request.SetCache(AtlasFontCache.GetInstance(host));
			PrefabLoader.pendingRequests.Add(request);
			string[] names = new string[]
			{
				name
			};
			// The request itself is the only callback argument, which lets the static handlers
			// find it at args[0].
			request.SetHandle(host.LoadAssetsWithCallback<GameObject>(names, new Callback<GameObject>(PrefabLoader.OnPrefabsLoaded), new object[]
			{
				request
			}, true));
			return request;
		}

		/// <summary>
		/// Only the first loaded value is used; an empty result leaves the request pending and its
		/// callback uncalled.
		/// </summary>
		private static void OnPrefabsLoaded(Dictionary<string, GameObject> loaded, object[] args)
		{
			Dictionary<string, GameObject>.ValueCollection.Enumerator enumerator = loaded.Values.GetEnumerator();
			if (enumerator.MoveNext())
			{
				GameObject prefab = enumerator.Current;
				Life.Unity.Utility.UnityUIHelper.SetActive(prefab, false);
				PrefabLoader.PrefabRequest request = args[0] as PrefabLoader.PrefabRequest;
				// The same args array is passed on, so OnBatchCompleted still finds the request at
				// args[0].
				request.SetBatch(request.GetCache().EnqueueObject(prefab, new AtlasFontCache.BatchCallback(PrefabLoader.OnBatchCompleted), args));
			}
		}

		/// <summary>
		/// The request leaves pendingRequests even when no prefab is delivered, so a null result
		/// ends it without a callback.
		/// </summary>
		private static void OnBatchCompleted(GameObject[] objects, object[] args)
		{
			PrefabLoader.PrefabRequest request = args[0] as PrefabLoader.PrefabRequest;
			PrefabLoader.pendingRequests.Remove(request);
			GameObject prefab = Enumerables.D<GameObject>(objects);
			if (null != prefab)
			{
				request.OnPrefabReady(prefab);
			}
		}
	}
}
