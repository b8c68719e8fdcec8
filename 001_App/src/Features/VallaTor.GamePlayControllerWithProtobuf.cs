/*
 * Shows a marker object for each tracked entity whose parent type matches a candidate, and reports
 * taps on those markers. TrackedItemMarker creates an entry and starts an asset load through the
 * store, and LoadContext.OnLoaded takes the ButterflyBody from the loaded object and configures
 * it. TrackedItemFlag removes the entry, whether its load is still pending or its marker has
 * loaded. A tap of kind Miss is ray-picked through the camera, and a hit on a marker sends
 * TrackedItemLabel with the entity and the candidate's label, which SelectionController uses to
 * open its screen.
 */
using Life.Unity.Utility;

namespace Features
{
    internal sealed class MarkerSpawner : Nodes.ViewMediator<MarkerSpawner>
    {
        private readonly App.Views.IAnimationSink animationSink;

        /// <summary>
        /// A candidate matches an entity when its TypeId equals the Id of the entity's parent
        /// model. The list is supplied by the creator and only read here.
        /// </summary>
        private readonly System.Collections.Generic.IList<MarkerSpawner.Candidate> candidates;

        /// <summary>
        /// Holds at most one entry per entity. An entry exists from AddMarker until RemoveMarker,
        /// including before its asset has loaded.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<Nodes.EntityBase, MarkerSpawner.MarkerEntry> entries;

        public MarkerSpawner(App.Views.IAnimationSink pHeader, TutorialSteps.TapDetector pTouchEventManager, System.Collections.Generic.IList<MarkerSpawner.Candidate> pCandidates)
        {
            this.entries = new System.Collections.Generic.Dictionary<Nodes.EntityBase, MarkerSpawner.MarkerEntry>();
            this.animationSink = pHeader;
            this.candidates = pCandidates;
            // The tap handler is added here in the constructor, not in GetSettings.
            pTouchEventManager.AddTapped(new TutorialSteps.TapDetector.TapHandler(this.OnTap));
        }

        public override void Activate()
        {
            ((App.Actions.Context<MarkerSpawner>)this).B().Attach((App.Threading.IEntity)this, new string[]
            {
                App.Actions.EventKey<TrackedItemMarker>.BCc,
                App.Actions.EventKey<TrackedItemFlag>.BCc
            });
        }

        public override void HandleMessage(App.Threading.IMessage pEvent)
        {
            if (App.Actions.EventKey<TrackedItemMarker>.BCc == ((App.Threading.IMessage)pEvent).GetKey())
            {
                TrackedItemMarker tMarker = pEvent as TrackedItemMarker;
                this.AddMarker(tMarker.Target);
                return;
            }

            if (App.Actions.EventKey<TrackedItemFlag>.BCc == ((App.Threading.IMessage)pEvent).GetKey())
            {
                TrackedItemFlag tFlag = pEvent as TrackedItemFlag;
                this.RemoveMarker(tFlag.Target);
            }
        }

        public override void GetSettings()
        {
            base.GetSettings();
        }

        public override void GetContext()
        {
            base.GetContext();
        }

        /// <summary>
        /// Entities with no matching candidate, or that already have an entry, are ignored.
        /// Otherwise the entry is stored before the load starts, so RemoveMarker can find it while
        /// the asset is still loading.
        /// </summary>
        private void AddMarker(Nodes.EntityBase o)
        {
            MarkerSpawner.UnitTypeFilter s = new MarkerSpawner.UnitTypeFilter();
            s.Unit = o;
            if (!global::Algorithms.Enumerables.a<MarkerSpawner.Candidate>((System.Collections.Generic.IEnumerable<MarkerSpawner.Candidate>)this.candidates,
                new System.Func<MarkerSpawner.Candidate, bool>(s.Matches)))
            {
                return;
            }
            if (this.entries.ContainsKey(s.Unit))
            {
                return;
            }
            var p = global::Algorithms.Enumerables.b<MarkerSpawner.Candidate>((System.Collections.Generic.IEnumerable<MarkerSpawner.Candidate>)this.candidates,
                new System.Func<MarkerSpawner.Candidate, bool>(s.MatchesCandidate));
            MarkerSpawner.MarkerEntry q = new MarkerSpawner.MarkerEntry()
            {
                Unit = s.Unit,
                Candidate = p
            };
            this.entries.Add(s.Unit, q);
            this.LoadMarker(q);
        }

        private void RemoveMarker(Nodes.EntityBase o)
        {
            if (!this.entries.ContainsKey(o))
            {
                return;
            }
            var r = this.entries[o];
            // A request still pending is given ReadLine(true). OnLoaded clears LoadRequest, so for
            // a finished load only the marker is handled.
            if (r.LoadRequest != null)
            {
                r.LoadRequest.ReadLine(true);
            }
            if (r.Marker != null)
            {
                r.Marker.d();
            }
            this.entries.Remove(o);
        }

        /// <summary>
        /// LoadContext binds the entry and this spawner to the load callback. The returned request
        /// stays on the entry until OnLoaded clears it.
        /// </summary>
        private void LoadMarker(MarkerSpawner.MarkerEntry o)
        {
            MarkerSpawner.LoadContext p = new MarkerSpawner.LoadContext();
            p.Entry = o;
            p.Owner = this;
            p.Entry.LoadRequest = this.GetName().Store().LoadAsset<UnityEngine.GameObject>(p.Entry.Candidate.AssetPath, new App.Views.Callback<UnityEngine.GameObject>(p.OnLoaded), true);
        }

        /// <summary>
        /// Only presses of kind Miss are considered. The pointer's screen point becomes a camera
        /// ray, which is picked against the camera's layer mask.
        /// </summary>
        private void OnTap(TutorialSteps.TapDetector pEvent, float pDuringTime)
        {
            if (TutorialSteps.TapDetector.PressKind.Miss == pEvent.GetPressKind())
            {
                MarkerSpawner.HitMatcher v = new MarkerSpawner.HitMatcher();
                UnityEngine.Ray r = this.GetName().Cache().GetCamera().ScreenPointToRay((UnityEngine.Vector3)pEvent.GetPointerScreen());
                if (App.Scenes.RayPicker.TryPick(r, out v.Hit, this.GetName().Cache().GetCamera().GetLayerMask()))
                {
                    // A pick that hits anything other than a loaded marker sends nothing; entries
                    // still loading have no Marker and never match.
                    if (global::Algorithms.Enumerables.a<System.Collections.Generic.KeyValuePair<Nodes.EntityBase, MarkerSpawner.MarkerEntry>>(
                        (System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<Nodes.EntityBase, MarkerSpawner.MarkerEntry>>)this.entries,
                        new System.Func<System.Collections.Generic.KeyValuePair<Nodes.EntityBase, MarkerSpawner.MarkerEntry>, bool>(v.Matches)))
                    {
                        var p = global::Algorithms.Enumerables.b<System.Collections.Generic.KeyValuePair<Nodes.EntityBase, MarkerSpawner.MarkerEntry>>(
                            (System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<Nodes.EntityBase, MarkerSpawner.MarkerEntry>>)this.entries,
                            new System.Func<System.Collections.Generic.KeyValuePair<Nodes.EntityBase, MarkerSpawner.MarkerEntry>, bool>(v.IsMatch));

                        ((Logging.Dispatcher)((App.Actions.Context<MarkerSpawner>)this).B()).A((App.Threading.IMessage)new TrackedItemLabel()
                        {
                            Target = p.Key,
                            Label = p.Value.Candidate.Label,
                        });
                    }
                }
            }
        }

        /// <summary>
        /// State for one entity: LoadRequest is set while the asset loads, and Marker is set once
        /// it has loaded.
        /// </summary>
        private class MarkerEntry
        {
            public Nodes.EntityBase Unit;

            public MarkerSpawner.Candidate Candidate;

            public App.Threading.IStreamReader LoadRequest;

            public Game2.ButterflyBody Marker;
        }

        private sealed class UnitTypeFilter
        {
            public Nodes.EntityBase Unit;

            public UnitTypeFilter()
            {
            }

            public bool Matches(MarkerSpawner.Candidate pNpcInstance)
            {
                return pNpcInstance.TypeId == ((Core.ModelEntity)this.Unit.GetParent()).Id;
            }

            public bool MatchesCandidate(MarkerSpawner.Candidate pNpcInstance)
            {
                return pNpcInstance.TypeId == ((Core.ModelEntity)this.Unit.GetParent()).Id;
            }
        }

        private sealed class LoadContext
        {
            public MarkerSpawner Owner;

            public MarkerSpawner.MarkerEntry Entry;

            public LoadContext()
            {
            }

            /// <summary>
            /// Clears LoadRequest first, then gets the ButterflyBody component from a loaded
            /// GameObject and hands it the candidate's Config and the spawner's animation sink.
            /// </summary>
            public void OnLoaded(System.Collections.Generic.Dictionary<string, UnityEngine.GameObject> objs, object[] _)
            {
                this.Entry.LoadRequest = null;
                this.Entry.Marker = (global::Algorithms.Enumerables.c<System.Collections.Generic.KeyValuePair<string, UnityEngine.GameObject>>((System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, UnityEngine.GameObject>>)objs).Value.GetComponent(typeof(Game2.ButterflyBody)) as Game2.ButterflyBody);
                this.Entry.Marker.A(this.Entry.Candidate.Config);
                this.Entry.Marker.A(this.Owner.animationSink);
            }
        }

        /// <summary>
        /// Holds the pick result; Matches and IsMatch apply the same test, comparing each loaded
        /// marker's C() object with the hit target.
        /// </summary>
        private sealed class HitMatcher
        {
            public App.Scenes.PickResult Hit;

            public HitMatcher()
            {
            }

            public bool Matches(System.Collections.Generic.KeyValuePair<Nodes.EntityBase, MarkerSpawner.MarkerEntry> pNpcInstances)
            {
                return null != pNpcInstances.Value.Marker && (UnityEngine.Object)pNpcInstances.Value.Marker.C() == (UnityEngine.Object)this.Hit.Target;
            }

            public bool IsMatch(System.Collections.Generic.KeyValuePair<Nodes.EntityBase, MarkerSpawner.MarkerEntry> pNpcInstances)
            {
                return null != pNpcInstances.Value.Marker && (UnityEngine.Object)pNpcInstances.Value.Marker.C() == (UnityEngine.Object)this.Hit.Target;
            }
        }

        /// <summary>
        /// Settings for one marker type: TypeId selects entities, AssetPath is loaded, Config is
        /// given to the marker, and Label goes into TrackedItemLabel.
        /// </summary>
        public struct Candidate
        {
            public uint TypeId;
            public string AssetPath;
            public Common2.ClientConfig Config;
            public string Label;
        }
    }
}
