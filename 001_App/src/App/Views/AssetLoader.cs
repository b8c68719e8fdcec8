namespace App.Views
{

    /// <summary>
    /// Class AssetLoader.
    /// </summary>
    public sealed class AssetLoader
    {

        #region Fields

        /// <summary>
        /// The loading manager
        /// </summary>
        private readonly global::Views.PakBundleProvider loadingManager;

        /// <summary>
        /// The reference count map (resource id, reference count)
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<System.Int32, System.Nullable<System.Int32>[]> cache = new System.Collections.Generic.Dictionary<System.Int32, System.Nullable<System.Int32>[]>();

        /// <summary>
        /// The resource path suffix for prefabs, textures and materials
        /// </summary>
        private string prefabSuffix;

        /// <summary>
        /// The resource path suffix for sounds
        /// </summary>
        private string audioSuffix;

        /// <summary>
        /// The observers container
        /// </summary>
        private readonly App.Core.IRecordSource observers;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AssetLoader" /> class.
        /// </summary>
        /// <param name="loadingManager">The loading manager.</param>
        /// <param name="observers">The observers container.</param>
        public AssetLoader(global::Views.PakBundleProvider loadingManager, App.Core.IRecordSource observers)
        {
            this.observers = observers;
            this.loadingManager = loadingManager;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the resource path suffix for prefabs, textures and materials.
        /// </summary>
        /// <value>The suffix.</value>
        public string PrefabSuffix()
        {
            return prefabSuffix;
        }

        /// <summary>
        /// Sets the resource path suffix for prefabs, textures and materials.
        /// </summary>
        /// <value>The suffix.</value>
        public void PrefabSuffix(string value)
        {
            prefabSuffix = value;
        }

        /// <summary>
        /// Gets the resource path suffix for sounds.
        /// </summary>
        /// <value>The suffix.</value>
        public string AudioSuffix()
        {
            return audioSuffix;
        }

        /// <summary>
        /// Sets the resource path suffix for sounds.
        /// </summary>
        /// <value>The suffix.</value>
        public void AudioSuffix(string value)
        {
            audioSuffix = value;
        }

        #endregion Properties

        #region Methods

        #region Load

        /// <summary>
        /// Loads the specified path.
        /// </summary>
        /// <typeparam name="T">Wartet auf das <c>UnityEngine.Object</c></typeparam>
        /// <param name="path">Der Pfad zur Resource.</param>
        /// <param name="instantiate">if set to <c>true</c> game objects are instantiated.</param>
        /// <returns>Der Ladeauftrag.</returns>
        public App.Threading.IStreamReader LoadAsset<T>(string path, bool instantiate = true) where T : UnityEngine.Object
        {
            return this.LoadAssets<T>(new string[] { path }, null, null, instantiate);
        }

        /// <summary>
        /// Loads the specified path.
        /// </summary>
        /// <typeparam name="T">Wartet auf das <c>UnityEngine.Object</c></typeparam>
        /// <param name="path">Der Pfad zur Resource.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="instantiate">if set to <c>true</c> game objects are instantiated.</param>
        /// <returns>Der Ladeauftrag.</returns>
        public App.Threading.IStreamReader LoadAsset<T>(string path, Callback<T> callback, bool instantiate = true) where T : UnityEngine.Object
        {
            return this.LoadAssets<T>(new string[] { path }, callback, null, instantiate);
        }

        /// <summary>
        /// Loads the specified path.
        /// </summary>
        /// <typeparam name="T">Wartet auf das <c>UnityEngine.Object</c>.</typeparam>
        /// <param name="path">Der Pfad zur Resource.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackArguments">The callback arguments.</param>
        /// <param name="instantiate">if set to <c>true</c> game objects are instantiated.</param>
        /// <returns>Der Ladeauftrag.</returns>
        public App.Threading.IStreamReader LoadAsset<T>(string path, Callback<T> callback, object[] callbackArguments, bool instantiate = true) where T : UnityEngine.Object
        {
            return this.LoadAssets<T>(new string[] { path }, callback, callbackArguments, instantiate);
        }

        /// <summary>
        /// Loads the specified paths.
        /// </summary>
        /// <typeparam name="T">Wartet auf die <c>UnityEngine.Object</c>.</typeparam>
        /// <param name="paths">Die Pfade zu den Resources.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackArguments">The callback arguments.</param>
        /// <param name="instantiate">if set to <c>true</c> game objects are instantiated.</param>
        /// <returns>Der Ladeauftrag.</returns>
        public App.Threading.IStreamReader LoadAssets<T>(string[] paths, Callback<T> callback, object[] callbackArguments, bool instantiate = true) where T : UnityEngine.Object
        {
            // Only AudioClip, GameObject, Texture2D and Material get a suffix. Any other type,
            // such as TextAsset, is requested by the path exactly as given.
            string suffix = System.String.Empty;

            if (typeof(T).Equals(typeof(UnityEngine.AudioClip))) {
                suffix = this.AudioSuffix();
            } else if (typeof(T).Equals(typeof(UnityEngine.GameObject)) ||
                    typeof(T).Equals(typeof(UnityEngine.Texture2D)) ||
                    typeof(T).Equals(typeof(UnityEngine.Material))) {
                suffix = this.PrefabSuffix();
            }

            // Maps each suffixed provider path back to the path the caller passed, so results and
            // cache keys use the caller's path. Example: "ui/icon" with suffix "_x" is requested
            // as "ui/icon_x" and reported back as "ui/icon".
            System.Collections.Generic.Dictionary<System.String, System.String> pathMap = new System.Collections.Generic.Dictionary<System.String, System.String>();
            System.String resourcePath;
            foreach (System.String path in paths) {
                // A null suffix concatenates as nothing, so the path stays unchanged.
                resourcePath = path + suffix;
                // Add throws ArgumentException when the same path appears twice in paths.
                pathMap.Add(resourcePath, path);
            }

            // The provider receives the suffixed paths in the dictionary's key order, which need
            // not match the order of paths.
            System.String[] resourcePaths = new System.String[pathMap.Count];
            pathMap.Keys.CopyTo(resourcePaths, 0);

            App.Threading.IStreamReader job;
            if (callback != null) {
                // OnAssetsLoaded reads these by position: callback, callback arguments, path map,
                // instantiate flag. Keep the order in step with it.
                job = loadingManager.StartJobs(resourcePaths, new Logging.AssetLoadOptions(this.OnAssetsLoaded<T>), new object[] {callback, callbackArguments, pathMap, instantiate});
            } else {
                // Without a callback no completion handler is registered. OnAssetsLoaded then
                // never runs, and the reference counts in cache are not raised for this load.
                job = loadingManager.StartJobs(resourcePaths);
            }

            // The cast throws InvalidCastException if the returned job does not implement
            // Logging.IDeliverable.
            observers.Contains((Logging.IDeliverable)job);
            return job;
        }

        #endregion Load
        #region LoadAsync

        /// <summary>
        /// Loads the asynchronous.
        /// </summary>
        /// <typeparam name="T">Wartet auf das <c>UnityEngine.Object</c></typeparam>
        /// <param name="path">Der Pfad zur Resource.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="instantiate">if set to <c>true</c> game objects are instantiated.</param>
        /// <returns>Der Ladeauftrag.</returns>
        public App.Threading.IStreamReader LoadAssetWithCallback<T>(string path, Callback<T> callback, bool instantiate = true) where T : UnityEngine.Object
        {
            return this.LoadAssetsWithCallback<T>(new string[] { path }, callback, null, instantiate);
        }

        /// <summary>
        /// Loads the asynchronous.
        /// </summary>
        /// <typeparam name="T">Wartet auf die <c>UnityEngine.Object</c>.</typeparam>
        /// <param name="paths">Die Pfade zu den Resources.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackArguments">The callback arguments.</param>
        /// <param name="instantiate">if set to <c>true</c> game objects are instantiated.</param>
        /// <returns>Der Ladeauftrag.</returns>
        public App.Threading.IStreamReader LoadAssetsWithCallback<T>(string[] paths, Callback<T> callback, object[] callbackArguments, bool instantiate = true) where T : UnityEngine.Object
        {
            App.Threading.IStreamReader job;
            if (callback != null) {
                global::Views.PakBundleProvider provider = loadingManager;
                // Paths go to the provider unchanged; no type suffix is appended here.
                System.String[] resourcePaths = paths;
                Logging.AssetLoadOptions onLoaded = new Logging.AssetLoadOptions(this.OnAssetsLoaded<T>);
                // Slot 2 stays null, so OnAssetsLoaded maps each loaded key to itself and counts
                // references under the loaded path.
                object[] args = new object[4];
                args[0] = callback;
                args[1] = callbackArguments;
                args[3] = instantiate;
                job = provider.StartJobs(resourcePaths, onLoaded, args);
            } else {
                job = loadingManager.StartJobs(paths);
            }

            observers.Contains((Logging.IDeliverable)job);
            return job;
        }

        #endregion LoadAsync

        #region Unload

        /// <summary>
        /// Unloads the specified resources.
        /// </summary>
        /// <param name="resourceId">The resource to unload.</param>
        public void ReleaseAsset(string resourceId)
        {
            this.Release(new System.String[] { resourceId });
        }

        /// <summary>
        /// Unloads the specified resources.
        /// </summary>
        /// <param name="resources">The resources to unload.</param>
        public void Release(System.Collections.Generic.IEnumerable<System.String> resources)
        {
            // A null entry throws NullReferenceException at GetHashCode.
            foreach (System.String resource in resources) {
                // Keyed by the hash of the caller's path without suffix, the same key
                // OnAssetsLoaded uses.
                System.Int32 hash = resource.GetHashCode();
                // Paths that were never loaded with a callback are ignored.
                if (this.cache.ContainsKey(hash)) {
                    // The count never drops below zero. A null count means the resource is already
                    // unloaded, and it stays null.
                    if (this.cache[hash][1].HasValue && 0 < this.cache[hash][1].Value) {
                        this.cache[hash][1] = this.cache[hash][1].Value - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Trims the cache.
        /// </summary>
        public void UnloadUnused()
        {
            // Only an array element changes below, not the dictionary, so enumerating it here
            // stays valid.
            foreach (System.Collections.Generic.KeyValuePair<System.Int32, System.Nullable<System.Int32>[]> entry in this.cache) {
                // Only entries with no remaining references are freed. Entries with a count above
                // zero, or already null, are kept.
                if (entry.Value[1].HasValue && 0 == entry.Value[1].Value) {
                    // Slot 0 holds the hash of the suffixed provider path, which the provider
                    // needs instead of the caller's path.
                    this.loadingManager.RemoveResultById(entry.Value[0].Value);
                    // Null marks the resource as unloaded while keeping the entry, so a later load
                    // restarts its count at 1.
                    entry.Value[1] = null;
                }
            }
        }

        #endregion Unload

        /// <summary>
        /// Called when [on resource loaded].
        /// </summary>
        /// <param name="resources">The loaded resources.</param>
        /// <param name="args">The arguments.</param>
        private void OnAssetsLoaded<T>(System.Collections.Generic.Dictionary<System.String, System.Object> resources, System.Object[] args) where T : UnityEngine.Object
        {
            // restore parameter
            Callback<T> callback = (Callback<T>)args[0];
            // The slot layout matches the array built in LoadAssets; args[3] is unboxed and must
            // be a bool.
            System.Object[] callbackArguments = args[1] as System.Object[];
            System.Collections.Generic.Dictionary<System.String, System.String> pathMap = args[2] as System.Collections.Generic.Dictionary<System.String, System.String>;
            System.Boolean instantiate = (System.Boolean)args[3];

            // Null when the load came from LoadAssetsWithCallback.
            if (pathMap == null) {
                pathMap = new System.Collections.Generic.Dictionary<System.String, System.String>();
                foreach (System.String key in resources.Keys) {
                    pathMap.Add(key, key);
                }
            }

            System.String resourcePath, requestedPath;
            System.Int32 hash;

            System.Collections.Generic.Dictionary<System.String, T> loaded = new System.Collections.Generic.Dictionary<System.String, T>();
            T asset;
            foreach (System.Collections.Generic.KeyValuePair<System.String, System.Object> entry in resources) {
                resourcePath = entry.Key;
                // Throws KeyNotFoundException if the provider reports a path that was not
                // requested.
                requestedPath = pathMap[entry.Key];

                hash = requestedPath.GetHashCode();
                // Only GameObjects are instantiated, so every load yields a fresh copy. Other
                // types return the loaded asset itself.
                if (instantiate && typeof(UnityEngine.GameObject).Equals(typeof(T))) {
                    asset = UnityEngine.Object.Instantiate((UnityEngine.Object)(T)entry.Value) as T;

                    Life.Unity.Utility.UnityGameObjectHelper.Init(asset as UnityEngine.GameObject, new object[0]);
                } else {
                    asset = entry.Value as T;
                }

                loaded.Add(requestedPath, asset);

                if (!this.cache.ContainsKey(hash)) {
                    // A new entry: slot 0 is the provider path hash for UnloadUnused, slot 1 a
                    // reference count starting at 1.
                    this.cache.Add(hash, new System.Nullable<System.Int32>[]{resourcePath.GetHashCode(),1});
                } else if (this.cache[hash][1].HasValue) {
                    this.cache[hash][1] = this.cache[hash][1].Value + 1;
                } else {
                    // The entry was cleared by UnloadUnused and is loaded again, so counting
                    // restarts at 1.
                    this.cache[hash][1] = 1;
                }
            }

            // Called once per load with all results, keyed by the caller's paths.
            callback(loaded, callbackArguments);
        }

        /// <summary>
        /// Checks the resource type.
        /// </summary>
        /// <param name="type">The resource type.</param>
        [System.Diagnostics.Conditional("DEBUG")]
        private void CheckType(System.Type type) {
            // Conditional("DEBUG") removes every call to this method from builds without the DEBUG
            // symbol.
            System.Boolean supported = typeof(UnityEngine.Texture2D) == type ||
                typeof(UnityEngine.TextAsset) == type ||
                typeof(UnityEngine.GameObject) == type ||
                typeof(UnityEngine.AudioClip) == type ||
                typeof(UnityEngine.Material) == type;
            if (!supported) {
                throw new System.ArgumentException(
                        string.Format("The type [{0}] is not supported.", type));
            }
        }
        #endregion Methods
    }
}
