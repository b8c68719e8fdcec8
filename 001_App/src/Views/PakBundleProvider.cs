/*
 * Turns requested asset names into file URIs for .pak bundles under the platform's data path, and
 * groups the matching WebBundleLoader instances into one job. Loaders are cached in the base
 * Results table, so a name requested again reuses the same loader. When a job completes with a
 * callback set, the loaded objects are gathered by name and passed to that callback before the
 * base completion runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using App.Threading;
using Logging;
using TutorialSteps;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Views
{
	public class PakBundleProvider : JobManagerBase
	{
		const string PackageExtension = ".pak";
		#region Internal

		private readonly string _packagingName = String.Empty;
		#endregion

		public PakBundleProvider(string assetBundleName)
		{
			_packagingName = assetBundleName;
		}
		#region [Base] 메소드.
		/// <summary>
		/// Runs under JobLock, so the lookup and insert into Results and the job creation happen
		/// together.
		/// </summary>
		public override IStreamReader StartJobs(string[] entrySet, AssetLoadOptions strategy, object[] parameter)
		{
			var assetEntryLen = entrySet.Length;
			var packagesEntry = new IAssetHandle[assetEntryLen];
			IStreamReader context;
			lock (base.JobLock) {
				for (var packageEntryIndex = 0; packageEntryIndex < assetEntryLen; packageEntryIndex++) {
					var entryName = entrySet[packageEntryIndex];
					// Loaders are cached by the name's hash code, and each new loader allows one
					// retry.
					var entryFrame = entryName.GetHashCode();
					var entryUri = GetPackageFileUri(entryName);
					if (!base.Results.ContainsKey(entryFrame)) {
						base.Results.Add(entryFrame, new WebBundleLoader(entryName, entryUri, 1));
					}
					packagesEntry[packageEntryIndex] = base.Results[entryFrame];
				}
				context = this.CreateJob(packagesEntry, strategy, parameter);
			}
			return context;
		}

		/// <summary>
		/// Objects are gathered only when the package has a callback and unloadAllLoadedObjects is
		/// true; base completion runs in every case.
		/// </summary>
		public override void NotifyCompleted(IStreamReader package, List<IAssetHandle> stashedEntrys, bool unloadAllLoadedObjects)
		{
			if (package.GetEncoding() != null) {
				if (unloadAllLoadedObjects) {
					var loadedObjects = new Dictionary<string, object>(stashedEntrys.Count);
					// The foreach casts each entry to WebBundleLoader, so any other IAssetHandle
					// type throws InvalidCastException.
					foreach (WebBundleLoader alchemist in stashedEntrys) {
						Object assetObject = null;
						// Removes this package from the loader's waiters before the asset is read,
						// and entries whose asset is null are left out of the dictionary.
						alchemist.RemovePending(package);
						assetObject = alchemist.GetAsset();
						if (null != assetObject) {
							loadedObjects.Add(((AssetOperation)alchemist).A(), assetObject);
						}
					}
					package.GetEncoding()(loadedObjects, package.ReadBlock());
				}

			}
			base.NotifyCompleted(package, stashedEntrys, unloadAllLoadedObjects);
		}
		#endregion

		#region Tools

		/// <summary>
		/// Turns backslashes into slashes and appends .pak, so "ui\\main" becomes "ui/main.pak"; on
		/// Android a marker is also inserted after "assets/".
		/// </summary>
		public static StringBuilder NormalizePath(string filename)
		{
			var urlBuilder = new StringBuilder(filename);
			urlBuilder.Replace('\\', '/')
				.Replace('/', '/')
				.Append(PakBundleProvider.PackageExtension);
			if (RuntimePlatform.Android == Application.platform) {
				urlBuilder.Replace("assets/", "assets/[ANDROID]");
			}
			return urlBuilder;
		}

		private string GetPackageFileUri(string url)
		{
			string uri = null;
			switch (Application.platform) {
				case RuntimePlatform.Android:
					uri = "jar:file://" + Application.dataPath + "!/assets/";
					break;
				case RuntimePlatform.OSXWebPlayer:
				case RuntimePlatform.WindowsWebPlayer:
					uri = Application.dataPath + "/asset/";
					break;
				case RuntimePlatform.IPhonePlayer:
					uri = "file://" + Application.dataPath + "/Raw/";
					break;
				default:
					uri = "file://" + Application.dataPath + "/asset/";
					break;
			}
			return uri + this._packagingName + PakBundleProvider.NormalizePath(url);
		}
		#endregion
	}
}
