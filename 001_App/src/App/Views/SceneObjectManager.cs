/*
 * Shows instances of loaded GameObject assets either attached to an owner node, following its
 * view, or free at a fixed position, and removes them again. Each Place method builds a
 * PlacementRequest for Submit, which may wait through the presenter context's Watch for the
 * owner's view; LoadOrPlace loads each asset key once, queuing requests in pendingLoads, and
 * PlaceOwned or PlaceFree take a pooled instance for ShowEntry. Non-deferred requests and entries
 * are tracked per owner so a newer one with the same owner and tag replaces the older; deferred
 * entries live only in placedEntries. Miss-kind window input is ray-picked against entries and
 * raised as selections.
 */
namespace App.Views
{
    public sealed class SceneObjectManager
    {
        /// <summary>
        /// Listeners are called from OnWindowInput each time a pick hits a placed entry.
        /// </summary>
        public void AddSelectionListener(System.EventHandler<SceneObjectManager.SelectionEventArgs> listener)
        {
            this.selectionChanged += listener;
        }

        public void RemoveSelectionListener(System.EventHandler<SceneObjectManager.SelectionEventArgs> listener)
        {
            this.selectionChanged -= listener;
        }

        public void Place(Handlers.QuantifiedNode owner, string assetKey, string tag, global::Common2.ClientConfig position, global::Common2.ClientConfig target)
        {
            this.PlaceWithData(owner, assetKey, tag, position, target, null, string.Empty);
        }

        /// <summary>
        /// The only builder of non-deferred requests (Place delegates here): Submit tracks it per
        /// owner, and ShowEntry files the entry in entriesByOwner, attaches it to the static sink
        /// and lets it follow the owner's view. text reaches a label only when owner is null, since
        /// only PlaceFree writes it.
        /// </summary>
        public void PlaceWithData(Handlers.QuantifiedNode owner, string assetKey, string tag, global::Common2.ClientConfig position, global::Common2.ClientConfig target, Life.Unity.Model.ViewCustomDataSet dataSet, string text)
        {
            SceneObjectManager.PlacementRequest request = new SceneObjectManager.PlacementRequest
            {
                isDeferred = false,
                owner = owner,
                tag = tag,
                dataSet = dataSet,
                text = text,
                position = position,
                target = target,
                isActive = true
            };
            this.Submit(assetKey, request);
        }

        /// <summary>
        /// Deferred owned placement with target fixed to DirectionOffsets.UpBack: not tracked per
        /// owner, attached to the transient sink and not following the owner's view after
        /// placement.
        /// </summary>
        public void PlaceStatic(Handlers.QuantifiedNode owner, Life.Unity.Model.ViewCustomDataSet dataSet, string assetKey, string tag, global::Common2.ClientConfig position)
        {
            SceneObjectManager.PlacementRequest request = new SceneObjectManager.PlacementRequest
            {
                isDeferred = true,
                owner = owner,
                tag = tag,
                dataSet = dataSet,
                position = position,
                target = DirectionOffsets.UpBack,
                isActive = true
            };
            this.Submit(assetKey, request);
        }

        /// <summary>
        /// Same as PlaceStatic except that the caller chooses target.
        /// </summary>
        public void PlaceWithTarget(Handlers.QuantifiedNode owner, Life.Unity.Model.ViewCustomDataSet dataSet, string assetKey, string tag, global::Common2.ClientConfig position, global::Common2.ClientConfig target)
        {
            SceneObjectManager.PlacementRequest request = new SceneObjectManager.PlacementRequest
            {
                isDeferred = true,
                owner = owner,
                tag = tag,
                dataSet = dataSet,
                position = position,
                target = target,
                isActive = true
            };
            this.Submit(assetKey, request);
        }

        public void PlaceAt(global::Common2.ClientConfig position, global::Common2.ClientConfig target, string assetKey)
        {
            this.PlaceAtWithData(position, target, assetKey, null, string.Empty);
        }

        /// <summary>
        /// Ownerless and deferred: Submit goes straight to LoadOrPlace, and PlaceFree places the
        /// object at position without ever reading target.
        /// </summary>
        public void PlaceAtWithData(global::Common2.ClientConfig position, global::Common2.ClientConfig target, string assetKey, Life.Unity.Model.ViewCustomDataSet dataSet, string text)
        {
            SceneObjectManager.PlacementRequest request = new SceneObjectManager.PlacementRequest
            {
                isDeferred = true,
                dataSet = dataSet,
                isActive = true,
                position = position,
                target = target,
                text = text
            };
            this.Submit(assetKey, request);
        }

        /// <summary>
        /// Removes the non-deferred entry for this owner and tag, the only kind entriesByOwner
        /// holds, and pools its object. It also deactivates a tracked request with the same owner
        /// and tag that is still waiting for its asset or owner view, so that request will not be
        /// placed later.
        /// </summary>
        public void RemoveEntry(Handlers.QuantifiedNode owner, string tag)
        {
            if (null != (Sessions.MessageBase)owner)
            {
                if (this.entriesByOwner.ContainsKey(owner))
                {
                    SceneObjectManager.PlacedEntry entry = Algorithms.Enumerables.C<SceneObjectManager.PlacedEntry>(this.entriesByOwner[owner], candidate => candidate.Key == tag);
                    if (entry != null)
                    {
                        // a() on the view's IDataBindable runs before the entry is released and
                        // pooled; every removal path keeps this same order.
                        Game2.IDataBindable bindable = (entry.View.C().GetComponent(typeof(Game2.IDataBindable)) as Game2.IDataBindable);
                        if (bindable != null)
                        {
                            bindable.a();
                        }
                        this.placedEntries.Remove(entry);
                        this.entriesByOwner[owner].Remove(entry);
                        entry.Release();
                        this.ReturnToPool(entry.View.C().gameObject);
                    }
                }
                // Runs even when no entry was found, which covers removal before the placement has
                // happened.
                SceneObjectManager.PlacementRequest request = this.FindRequest(owner, tag);
                if (request != null)
                {
                    request.Deactivate();
                    // A non-null result from FindRequest implies the owner key exists here.
                    this.requestsByOwner[owner].Remove(request);
                }
            }
        }

        /// <summary>
        /// Removes everything for owner in three passes: its tracked entries, its deferred entries
        /// found only in placedEntries, and its tracked requests still waiting to be placed.
        /// </summary>
        public void RemoveAllForOwner(Handlers.QuantifiedNode owner)
        {
            if (null != (Sessions.MessageBase)owner)
            {
                if (this.entriesByOwner.ContainsKey(owner))
                {
                    // Runs backwards because each iteration removes the current element from this
                    // same list.
                    for (int index = this.entriesByOwner[owner].Count - 1; index >= 0; index--)
                    {
                        SceneObjectManager.PlacedEntry entry = this.entriesByOwner[owner][index];
                        Game2.IDataBindable bindable = entry.View.C().GetComponent(typeof(Game2.IDataBindable)) as Game2.IDataBindable;
                        if (bindable != null)
                        {
                            bindable.a();
                        }
                        this.placedEntries.Remove(entry);
                        this.entriesByOwner[owner].Remove(entry);
                        entry.Release();
                        this.ReturnToPool(entry.View.C().gameObject);
                    }
                    // Dropping the key lets ShowEntry create a fresh list for the owner's next
                    // non-deferred entry.
                    this.entriesByOwner.Remove(owner);
                }
                // Deferred entries of this owner are only in placedEntries.
                for (int index = this.placedEntries.Count - 1; index >= 0; index--)
                {
                    SceneObjectManager.PlacedEntry entry = this.placedEntries[index];
                    if ((Sessions.MessageBase)entry.Owner == (Sessions.MessageBase)owner)
                    {
                        Game2.IDataBindable bindable = entry.View.C().GetComponent(typeof(Game2.IDataBindable)) as Game2.IDataBindable;
                        if (bindable != null)
                        {
                            bindable.a();
                        }
                        this.placedEntries.RemoveAt(index);
                        entry.Release();
                        this.ReturnToPool(entry.View.C().gameObject);
                    }
                }
                if (this.requestsByOwner.ContainsKey(owner))
                {
                    // PlaceOwned skips deactivated requests when their load or Watch callback
                    // runs. The list is emptied but its key kept for TrackRequest to reuse.
                    // Deferred requests never enter these lists.
                    foreach (SceneObjectManager.PlacementRequest request in this.requestsByOwner[owner])
                    {
                        request.Deactivate();
                    }
                    this.requestsByOwner[owner].Clear();
                }
            }
        }

        /// <summary>
        /// Each entry H yields for this owner, deferred or not, gets view as its bound view and is
        /// moved to its recomputed Position at once; only visible (non-deferred) entries also
        /// register for the new view's moves.
        /// </summary>
        public void UpdateView(Handlers.QuantifiedNode owner, Game2.ButterflyBody view)
        {
            foreach (SceneObjectManager.PlacedEntry entry in Algorithms.Enumerables.H<SceneObjectManager.PlacedEntry>(this.placedEntries, candidate => (Sessions.MessageBase)candidate.Owner == (Sessions.MessageBase)owner))
            {
                entry.Rebind(view);
                entry.View.A(entry.Position);
            }
        }

        /// <summary>
        /// Takes the presenter from session.GetName() and hooks OnWindowInput on each window for
        /// selection picking.
        /// </summary>
        public SceneObjectManager(global::Views.ISession session, IAnimationSink staticSink, IAnimationSink transientSink, WidgetWindow[] windows)
        {
            this.presenter = session.GetName();
            this.staticSink = staticSink;
            this.transientSink = transientSink;
            this.windows = windows;
            foreach (WidgetWindow window in this.windows)
            {
                window.StateChanged(this.OnWindowInput);
            }
        }

        private void Submit(string assetKey, SceneObjectManager.PlacementRequest request)
        {
            // Tracking happens first, so a newer non-deferred request with the same owner and tag
            // deactivates an older one at once, even if the older one is still loading or waiting.
            if (!request.isDeferred)
            {
                this.TrackRequest(request);
            }
            if (null == (Sessions.MessageBase)request.owner)
            {
                this.LoadOrPlace(assetKey, request);
            }
            else
            {
                // When the presenter context lacks the owner and GetKind() is false, placement
                // waits for Watch; the callback ignores its node and view arguments and places the
                // captured request.
                if (!this.presenter.Context().Contains(request.owner) && !request.owner.GetKind())
                {
                    this.presenter.Context().Watch(request.owner, delegate (Handlers.QuantifiedNode node, Game2.ButterflyBody view)
                    {
                        this.LoadOrPlace(assetKey, request);
                    });
                }
                else
                {
                    this.LoadOrPlace(assetKey, request);
                }
            }
        }

        private void LoadOrPlace(string assetKey, SceneObjectManager.PlacementRequest request)
        {
            // Only the first request for an asset key starts a load; later ones join
            // pendingLoads[assetKey]. Example: three requests for key k before the load completes
            // give one LoadAssets call and three placements once OnAssetsLoaded runs.
            if (this.HasPool(assetKey))
            {
                if (null != (Sessions.MessageBase)request.owner)
                {
                    this.PlaceOwned(assetKey, request);
                }
                else
                {
                    this.PlaceFree(assetKey, request);
                }
            }
            else
            {
                if (!this.pendingLoads.ContainsKey(assetKey))
                {
                    this.pendingLoads.Add(assetKey, new System.Collections.Generic.List<SceneObjectManager.PlacementRequest>());
                    this.pendingLoads[assetKey].Add(request);
                    // loadHandle is set only on the request that started the load.
                    request.loadHandle = this.presenter.Store().LoadAssets<UnityEngine.GameObject>(new string[] { assetKey }, this.OnAssetsLoaded, new object[] { request }, true);
                }
                else
                {
                    this.pendingLoads[assetKey].Add(request);
                }
            }
        }

        private void OnAssetsLoaded(System.Collections.Generic.Dictionary<string, UnityEngine.GameObject> assets, object[] args)
        {
            // Each loaded asset becomes a pool's first object. It is deactivated and queued
            // through AtlasFontCache, and only that callback creates the pool and places the
            // waiting requests. pendingLoads keeps the key until then, which prevents a second
            // load, and so a second AddPool, for the same key.
            foreach (System.Collections.Generic.KeyValuePair<string, UnityEngine.GameObject> asset in assets)
            {
                UnityEngine.GameObject instance = asset.Value;
                instance.SetActive(false);
                Game2.AtlasFontCache.GetInstance(this.presenter.Store()).EnqueueObject(instance, (objects, parameters) =>
                {
                    // From here HasPool is true, so new requests for this key place directly
                    // instead of queuing.
                    this.AddPool(asset.Key, instance);
                    System.Collections.Generic.List<SceneObjectManager.PlacementRequest> requests = Algorithms.Enumerables.i<SceneObjectManager.PlacementRequest>(this.pendingLoads[asset.Key]);
                    this.pendingLoads.Remove(asset.Key);
                    foreach (SceneObjectManager.PlacementRequest request in requests)
                    {
                        if (null != (Sessions.MessageBase)request.owner)
                        {
                            this.PlaceOwned(asset.Key, request);
                        }
                        else
                        {
                            this.PlaceFree(asset.Key, request);
                        }
                    }
                }, null);
            }
        }

        private void PlaceOwned(string assetKey, SceneObjectManager.PlacementRequest request)
        {
            // Requests deactivated by RemoveEntry, RemoveAllForOwner or a newer overlapping
            // request end here.
            if (!request.isActive)
            {
                return;
            }
            // A request leaves requestsByOwner once it reaches placement, so FindRequest only sees
            // requests still waiting.
            if (this.requestsByOwner.ContainsKey(request.owner) && this.requestsByOwner[request.owner].Contains(request))
            {
                this.requestsByOwner[request.owner].Remove(request);
            }
            // Needs the owner's view in the context, unless GetKind() is true and the request is
            // deferred; otherwise nothing is shown, and the request, already removed above, is
            // gone.
            if (this.presenter.Context().Contains(request.owner) || (request.owner.GetKind() && request.isDeferred))
            {
                UnityEngine.GameObject instance = this.TakeFromPool(assetKey);
                Game2.ButterflyBody boundView;
                // With GetKind() true the entry has no bound view, so BasePosition falls back to
                // the owner's map position, or zero for a non-MapItem owner.
                if (!request.owner.GetKind())
                {
                    boundView = this.presenter.Context().Fetch(request.owner);
                }
                else
                {
                    boundView = null;
                }
                // request.position becomes the entry's offset and request.target its anchor; only
                // non-deferred entries are created visible.
                SceneObjectManager.PlacedEntry entry = new SceneObjectManager.PlacedEntry(instance.GetComponent(typeof(Game2.ButterflyBody)) as Game2.ButterflyBody, request.owner, boundView, request.tag, request.position, request.target, !request.isDeferred);
                this.ShowEntry(entry, request, instance);
            }
        }

        private void PlaceFree(string assetKey, SceneObjectManager.PlacementRequest request)
        {
            if (!request.isActive)
            {
                return;
            }
            UnityEngine.GameObject instance = this.TakeFromPool(assetKey);
            // Only free placements write request.text, into the UILabel found under the instance.
            UILabel label = Life.Unity.Utility.UnityGameObjectHelper.FindComponentRecursively<UILabel>(instance, true);
            if (null != label)
            {
                label.text = request.text;
            }
            SceneObjectManager.PlacedEntry entry = new SceneObjectManager.PlacedEntry(instance.GetComponent(typeof(Game2.ButterflyBody)) as Game2.ButterflyBody, request.position, !request.isDeferred);
            this.ShowEntry(entry, request, instance);
        }

        private void ShowEntry(SceneObjectManager.PlacedEntry entry, SceneObjectManager.PlacementRequest request, UnityEngine.GameObject instance)
        {
            instance.SetActive(true);
            Game2.IDataBindable bindable = instance.GetComponent(typeof(Game2.IDataBindable)) as Game2.IDataBindable;
            Game2.IDialogueTriggers triggers = instance.GetComponent(typeof(Game2.IDialogueTriggers)) as Game2.IDialogueTriggers;
            // The data set reaches the instance only when both the IDialogueTriggers component and
            // a data set exist.
            if (triggers != null && request.dataSet != null)
            {
                // The presenter is added to the data set before the triggers receive it.
                request.dataSet.Add(Text2.Messages2.jE(), this.presenter);
                triggers.A(request.dataSet);
            }
            // A non-deferred entry replaces any earlier one with the same owner and tag. The
            // current request already left requestsByOwner in PlaceOwned, so the request step in
            // RemoveEntry cannot deactivate it.
            if (!request.isDeferred)
            {
                if (this.entriesByOwner.ContainsKey(request.owner))
                {
                    this.RemoveEntry(request.owner, request.tag);
                }
                else
                {
                    this.entriesByOwner.Add(request.owner, new System.Collections.Generic.List<SceneObjectManager.PlacedEntry>());
                }
                this.entriesByOwner[request.owner].Add(entry);
            }
            this.placedEntries.Add(entry);
            // Deferred entries go to the transient sink and are pooled when the callback of a
            // ConditionTimedDestructionBase timer under the instance runs. Without such a timer
            // they stay in placedEntries until RemoveAllForOwner reaches them.
            if (request.isDeferred)
            {
                entry.View.A(this.transientSink);
                LifeViewMonoBehaviour.ConditionTimedDestructionBase timer = Life.Unity.Utility.UnityGameObjectHelper.FindComponentRecursively<LifeViewMonoBehaviour.ConditionTimedDestructionBase>(instance, true);
                if (null != timer)
                {
                    timer.RestartTimerWithCallback(false, destroyed =>
                    {
                        // An entry already removed by its owner has been pooled.
                        if (!this.placedEntries.Contains(entry))
                        {
                            return;
                        }
                        if (bindable != null)
                        {
                            bindable.a();
                        }
                        this.placedEntries.Remove(entry);
                        entry.Release();
                        this.ReturnToPool(instance);
                    });
                }
            }
            else
            {
                entry.View.A(this.staticSink);
            }
            // Panels are refreshed after the view is active and attached to its sink.
            foreach (UIPanel panel in Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<UIPanel>(instance, true))
            {
                panel.Refresh();
            }
            // A() runs last, once the object is active, attached to its sink and its panels
            // refreshed.
            if (bindable != null)
            {
                bindable.A();
            }
        }

        internal void OnSceneScaled(float scale)
        {
        }

        private void OnWindowInput(object sender, WidgetWindow.WindowInputEventArgs e)
        {
            // Only input of press kind Miss is examined: the pointer becomes a camera ray, picked
            // against the camera's layer mask.
            if (e.Input().GetPressKind() == TutorialSteps.TapDetector.PressKind.Miss)
            {
                UnityEngine.Ray ray = this.presenter.Cache().GetCamera().ScreenPointToRay(e.Input().GetPointerScreen());
                App.Scenes.PickResult hit;
                bool picked = App.Scenes.RayPicker.TryPick(ray, out hit, this.presenter.Cache().GetCamera().GetLayerMask());
                // Hits on a transform with no parent are ignored.
                if (picked && null != hit.Target.parent)
                {
                    UnityEngine.Component component = hit.Target.GetComponent(typeof(Game2.ButterflyBody));
                    Game2.ButterflyBody view = component as Game2.ButterflyBody;
                    // The predicate compares the hit view with each entry's view, and passes the
                    // entry's child transforms, inactive ones included, to a with a test for the
                    // hit target.
                    SceneObjectManager.PlacedEntry selected = Algorithms.Enumerables.C<SceneObjectManager.PlacedEntry>(this.placedEntries, candidate => view == candidate.View || Algorithms.Enumerables.a<UnityEngine.Transform>(candidate.View.C().gameObject.GetComponentsInChildren<UnityEngine.Transform>(true), child => child == hit.Target));
                    // With no matching entry the input is left unhandled.
                    if (selected == null)
                    {
                        return;
                    }
                    // Marked handled before the IDataBindable's OnSelected call and the selection
                    // event.
                    e.MarkHandled();
                    Game2.IDataBindable bindable = selected.View.C().GetComponent(typeof(Game2.IDataBindable)) as Game2.IDataBindable;
                    if (bindable != null)
                    {
                        bindable.OnSelected(hit.Target);
                    }
                    if (this.selectionChanged != null)
                    {
                        this.selectionChanged(this, new SceneObjectManager.SelectionEventArgs(selected.View, selected.Owner, selected.Key));
                    }
                }
            }
        }

        private void TrackRequest(SceneObjectManager.PlacementRequest request)
        {
            // Keeps one tracked request per owner and tag: an overlapping older request is
            // deactivated and removed before the new one is appended. Example: two PlaceWithData
            // calls for owner o and tag x while the asset loads leave only the second active, so
            // only it is placed. Ownerless requests are not tracked.
            if (null != (Sessions.MessageBase)request.owner)
            {
                if (!this.requestsByOwner.ContainsKey(request.owner))
                {
                    // requestCapacity (5) is only the initial list capacity; the list can grow.
                    this.requestsByOwner.Add(request.owner, new System.Collections.Generic.List<SceneObjectManager.PlacementRequest>(this.requestCapacity));
                }
                System.Collections.Generic.List<SceneObjectManager.PlacementRequest> requests = this.requestsByOwner[request.owner];
                for (int index = requests.Count - 1; index >= 0; index--)
                {
                    SceneObjectManager.PlacementRequest existing = requests[index];
                    if (request.Overlaps(existing))
                    {
                        existing.Deactivate();
                        requests.RemoveAt(index);
                    }
                }
                this.requestsByOwner[request.owner].Add(request);
            }
        }

        private SceneObjectManager.PlacementRequest FindRequest(Handlers.QuantifiedNode owner, string tag)
        {
            // Returns the first tracked request with this owner and tag, or null when there is
            // none or the owner has no list.
            if (this.requestsByOwner.ContainsKey(owner))
            {
                foreach (SceneObjectManager.PlacementRequest request in this.requestsByOwner[owner])
                {
                    if (request.Matches(owner, tag))
                    {
                        return request;
                    }
                }
            }
            return null;
        }

        private void AddPool(string assetKey, UnityEngine.GameObject template)
        {
            // The loaded template is the pool's first object; Dictionary.Add throws if the key is
            // already present.
            this.pools.Add(assetKey, new System.Collections.Generic.List<UnityEngine.GameObject> { template });
        }

        private UnityEngine.GameObject TakeFromPool(string assetKey)
        {
            if (this.pools.ContainsKey(assetKey))
            {
                UnityEngine.GameObject instance = null;
                // At least one object always stays in the list to clone from. Example: with [T], a
                // clone C1 of T is made; once C1 is returned the list is [T, C1], and the next
                // take hands out T itself, leaving C1 to clone.
                if (1 < this.pools[assetKey].Count)
                {
                    instance = this.pools[assetKey][0];
                    this.pools[assetKey].Remove(instance);
                }
                else
                {
                    instance = UnityEngine.Object.Instantiate(this.pools[assetKey][0]) as UnityEngine.GameObject;
                    Life.Unity.Utility.UnityGameObjectHelper.Init(instance, new object[0]);
                }
                // Only instances with an ISelectable get a poolKeys entry, which ReturnToPool
                // needs to find their pool.
                Game2.ISelectable selectable = (instance.GetComponent(typeof(Game2.ISelectable)) as Game2.ISelectable);
                if (selectable != null)
                {
                    this.poolKeys.Add(selectable, assetKey);
                }
                return instance;
            }
            // PlaceOwned and PlaceFree only run after HasPool or AddPool, so they always receive
            // an instance.
            return null;
        }

        private void ReturnToPool(UnityEngine.GameObject instance)
        {
            Game2.ISelectable selectable = (instance.GetComponent(typeof(Game2.ISelectable)) as Game2.ISelectable);
            if (selectable != null)
            {
                selectable.B();
                instance.SetActive(false);
                // The instance must have come from TakeFromPool and not been returned yet, since
                // the indexer throws for a missing key.
                string assetKey = this.poolKeys[selectable];
                this.poolKeys.Remove(selectable);
                this.pools[assetKey].Add(instance);
            }
            else
            {
                // Without an ISelectable the instance has no recorded pool, so it is destroyed
                // instead.
                UnityEngine.Object.Destroy(instance);
            }
        }

        private bool HasPool(string assetKey)
        {
            return this.pools.ContainsKey(assetKey);
        }

        /// <summary>
        /// Raised only from OnWindowInput.
        /// </summary>
        private event System.EventHandler<SceneObjectManager.SelectionEventArgs> selectionChanged;
        private readonly int requestCapacity = 5;
        /// <summary>
        /// Supplies the owner view context, the asset store and the picking camera.
        /// </summary>
        private readonly App.Actions.ContactPresenter presenter;
        /// <summary>
        /// Sink for deferred entries.
        /// </summary>
        private readonly IAnimationSink transientSink;
        /// <summary>
        /// Sink for non-deferred entries.
        /// </summary>
        private readonly IAnimationSink staticSink;
        private WidgetWindow[] windows;
        /// <summary>
        /// Every shown entry, deferred or not; the deferred timer callback checks membership here
        /// so an entry already removed is not pooled twice.
        /// </summary>
        private readonly System.Collections.Generic.List<SceneObjectManager.PlacedEntry> placedEntries = new System.Collections.Generic.List<SceneObjectManager.PlacedEntry>();
        /// <summary>
        /// Non-deferred entries by owner, at most one per tag because ShowEntry removes the
        /// previous one first.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<Handlers.QuantifiedNode, System.Collections.Generic.List<SceneObjectManager.PlacedEntry>> entriesByOwner = new System.Collections.Generic.Dictionary<Handlers.QuantifiedNode, System.Collections.Generic.List<SceneObjectManager.PlacedEntry>>();
        /// <summary>
        /// Non-deferred requests not yet placed, by owner; PlaceOwned removes each as it reaches
        /// placement.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<Handlers.QuantifiedNode, System.Collections.Generic.List<SceneObjectManager.PlacementRequest>> requestsByOwner = new System.Collections.Generic.Dictionary<Handlers.QuantifiedNode, System.Collections.Generic.List<SceneObjectManager.PlacementRequest>>();
        /// <summary>
        /// Requests waiting for an asset, by key; a key exists from the first request until the
        /// AtlasFontCache callback in OnAssetsLoaded.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<SceneObjectManager.PlacementRequest>> pendingLoads = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<SceneObjectManager.PlacementRequest>>();
        /// <summary>
        /// Objects per asset key to hand out or clone; a list never empties, because TakeFromPool
        /// removes an object only when more than one remains.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<UnityEngine.GameObject>> pools = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<UnityEngine.GameObject>>();
        /// <summary>
        /// Maps each handed-out instance's ISelectable to its asset key until ReturnToPool.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<Game2.ISelectable, string> poolKeys = new System.Collections.Generic.Dictionary<Game2.ISelectable, string>();

        /// <summary>
        /// Selection data from OnWindowInput: the entry's view, its owner and its tag as Key, both
        /// of the latter null for free placements.
        /// </summary>
        public class SelectionEventArgs : System.EventArgs
        {
            public SelectionEventArgs(Game2.ButterflyBody view, Handlers.QuantifiedNode owner, string key)
            {
                this.View = view;
                this.Owner = owner;
                this.Key = key;
            }

            public Game2.ButterflyBody View
            {
                get { return this.view; }
                private set { this.view = value; }
            }

            public Handlers.QuantifiedNode Owner
            {
                get { return this.owner; }
                private set { this.owner = value; }
            }

            public string Key
            {
                get { return this.key; }
                private set { this.key = value; }
            }

            private Game2.ButterflyBody view;
            private Handlers.QuantifiedNode owner;
            private string key;
        }

        /// <summary>
        /// One placement's parameters; isActive is the cancellation flag checked by PlaceOwned and
        /// PlaceFree, and Overlaps and Matches compare only owner and tag.
        /// </summary>
        private class PlacementRequest
        {
            public bool Overlaps(SceneObjectManager.PlacementRequest other)
            {
                return this.Matches(other.owner, other.tag);
            }

            public bool Matches(Handlers.QuantifiedNode owner, string tag)
            {
                return (Sessions.MessageBase)this.owner == (Sessions.MessageBase)owner && this.tag == tag;
            }

            public void Deactivate()
            {
                this.isActive = false;
            }

            public bool isDeferred;
            public Handlers.QuantifiedNode owner;
            public string tag;
            public Life.Unity.Model.ViewCustomDataSet dataSet;
            public string text;
            public global::Common2.ClientConfig position;
            public global::Common2.ClientConfig target;
            public App.Threading.IStreamReader loadHandle;
            public bool isActive;
        }

        /// <summary>
        /// A shown instance with its placement data. Owned entries are positioned at BasePosition
        /// plus offset, and visible (non-deferred) ones reposition whenever their bound view moves;
        /// free entries are positioned once.
        /// </summary>
        private class PlacedEntry
        {
            public Game2.ButterflyBody View
            {
                get { return this.view; }
                private set { this.view = value; }
            }

            public Handlers.QuantifiedNode Owner
            {
                get { return this.owner; }
                private set { this.owner = value; }
            }

            public Game2.ButterflyBody BoundView
            {
                get { return this.boundView; }
                private set { this.boundView = value; }
            }

            public string Key
            {
                get { return this.key; }
                private set { this.key = value; }
            }

            /// <summary>
            /// Recomputed on each read from the current bound view and anchor, plus offset.
            /// </summary>
            public global::Common2.ClientConfig Position
            {
                get { return this.BasePosition() + this.offset; }
            }

            public global::Common2.ClientConfig Anchor
            {
                get { return this.anchor; }
                private set { this.anchor = value; }
            }

            public bool IsVisible
            {
                get { return this.isVisible; }
                private set { this.isVisible = value; }
            }

            public PlacedEntry(Game2.ButterflyBody view, Handlers.QuantifiedNode owner, Game2.ButterflyBody boundView, string key, global::Common2.ClientConfig offset, global::Common2.ClientConfig anchor, bool isVisible) : this(view, isVisible)
            {
                this.Owner = owner;
                this.Key = key;
                this.offset = offset;
                // The second and third anchor components, read through a() and B(), are mapped
                // from -1..1 to 0..1: -1 gives 0, 0 gives 0.5, 1 gives 1; the first is kept as is.
                this.Anchor = new global::Common2.ClientConfig(anchor.A(), anchor.a() * 0.5f + 0.5f, anchor.B() * 0.5f + 0.5f);
                // Rebind runs before positioning so that Position already uses the bound view.
                this.Rebind(boundView);
                this.View.A(this.Position);
            }

            /// <summary>
            /// Free entries have no owner, key or bound view; position is applied once and never
            /// recomputed.
            /// </summary>
            public PlacedEntry(Game2.ButterflyBody view, global::Common2.ClientConfig position, bool isVisible) : this(view, isVisible)
            {
                this.Owner = null;
                this.View.A(position);
            }

            private PlacedEntry(Game2.ButterflyBody view, bool isVisible)
            {
                this.View = view;
                this.IsVisible = isVisible;
            }

            /// <summary>
            /// Passes OnBoundViewMoved to the bound view's a(), the counterpart of the A() call in
            /// Rebind; both happen only for visible entries, which keeps them paired.
            /// </summary>
            public void Release()
            {
                if (this.IsVisible && null != this.BoundView)
                {
                    this.BoundView.a(this.OnBoundViewMoved);
                }
            }

            /// <summary>
            /// Moves the OnBoundViewMoved registration from the old bound view to the new one;
            /// BoundView itself is updated even for invisible entries, which use it only for
            /// positioning.
            /// </summary>
            public void Rebind(Game2.ButterflyBody boundView)
            {
                if (this.IsVisible && null != this.BoundView)
                {
                    this.BoundView.a(this.OnBoundViewMoved);
                }
                this.BoundView = boundView;
                if (this.IsVisible && null != this.BoundView)
                {
                    this.BoundView.A(this.OnBoundViewMoved);
                }
            }

            private void OnBoundViewMoved(Game2.ButterflyBody movedView)
            {
                this.View.A(this.Position);
            }

            private global::Common2.ClientConfig BasePosition()
            {
                // Without a bound view, a MapItem owner gives (X, 0, Y) with its footprint's Gap
                // added through a(). For any other owner, Common2.ClientConfig.Zero is returned.
                if (null == this.BoundView)
                {
                    if (App.Core.TypeUtil.Is<Nodes.MapItem>(this.Owner))
                    {
                        Nodes.MapItem item = this.Owner as Nodes.MapItem;
                        global::Common2.ClientConfig itemPosition = new global::Common2.ClientConfig(item.GetX(), 0f, item.GetY());
                        itemPosition.a(itemPosition.a() + (float)item.GetFootprint().Gap);
                        return itemPosition;
                    }
                }
                else
                {
                    // With a bound view: its position plus each Anchor component times the
                    // matching component of B(). Example: anchor (0, 1, 0.5) and B() of (2, 4, 6)
                    // add (0, 4, 3).
                    global::Common2.ClientConfig boundPosition = this.BoundView.A();
                    boundPosition += new global::Common2.ClientConfig(this.Anchor.A() * this.BoundView.B().A(), this.Anchor.a() * this.BoundView.B().a(), this.Anchor.B() * this.BoundView.B().B());
                    return boundPosition;
                }
                return global::Common2.ClientConfig.Zero;
            }

            private Game2.ButterflyBody view;
            private Handlers.QuantifiedNode owner;
            private Game2.ButterflyBody boundView;
            private string key;
            private global::Common2.ClientConfig anchor;
            private global::Common2.ClientConfig offset;
            private bool isVisible;
        }
    }
}
