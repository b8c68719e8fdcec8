/*
 * Keeps map items and their ButterflyBody views in step inside the contacts context. It registers
 * items, handing a view over from a registered item listed in a new item's path nodes. It also
 * loads prefabs asynchronously, attaching and positioning them when they arrive and raising
 * tileLoaded. Each prefab request carries a LoadEntry token; a newer request or a detach for the
 * same item marks the older token stale, so a late result is destroyed instead of attached. It
 * also listens to every supplied window and turns a missed tap into a ray pick that moves the
 * first fitting model display through the presenter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Algorithms;
using AnimationData;
using App.Actions;
using App.Views;
using Archive;
using Common2;
using Game2;
using Handlers;
using Life.Unity.Application;
using Life.Unity.Utility;
using static LifeViewMonoBehaviour;
using Nodes;
using TutorialSteps;
using UnityEngine;

namespace App.Scenes
{
    public sealed class TileViewLoader
    {
        private readonly WorldPresenter presenter;
        private readonly ContactPresenter contacts;
        private readonly IAnimationSink animationSink;
        /// <summary>
        /// Items the loader counts as loaded; IsLoaded answers from this list alone, whether or not
        /// a view exists for the item.
        /// </summary>
        private readonly List<MapItem> registeredObjects = new List<MapItem>();
        private readonly IEnumerable<WidgetWindow> windows;
        /// <summary>
        /// Holds only the most recent LoadEntry per item; earlier tokens stay reachable through
        /// pending load callbacks but are flagged not current.
        /// </summary>
        private readonly Dictionary<MapItem, LoadEntry> entries = new Dictionary<MapItem, LoadEntry>();
        private EventHandler<TileLoadedEventArgs> tileLoaded;

        public TileViewLoader(WorldPresenter presenter, IAnimationSink animationSink, IEnumerable<WidgetWindow> windows)
        {
            this.presenter = presenter;
            contacts = presenter.GetName();
            this.animationSink = animationSink;
            this.windows = windows;
            // Input from every window passed in is routed to OnWindowInput from construction on.
            foreach (WidgetWindow window in this.windows)
            {
                window.StateChanged(OnWindowInput);
            }
        }

        public void AddTileLoaded(EventHandler<TileLoadedEventArgs> handler)
        {
            tileLoaded += handler;
        }

        public void RemoveTileLoaded(EventHandler<TileLoadedEventArgs> handler)
        {
            tileLoaded -= handler;
        }

        internal void RegisterObject(MapItem tile)
        {
            // Only items with path nodes can inherit a view. The search runs in registration
            // order: with path nodes [A, B] and registeredObjects [B, A], B is found first and its
            // view moves to the new tile.
            if (0 < tile.GetPathNodes().Count)
            {
                MapItem parent = Enumerables.FirstOrDefault<MapItem>(registeredObjects, candidate => tile.GetPathNodes().Contains(candidate));
                if (null != parent)
                {
                    TransferView(parent, tile);
                }
            }
            // The tile is added whether or not a view was transferred; the list itself never
            // checks for an existing entry here.
            registeredObjects.Add(tile);
        }

        internal void UnregisterObject(MapItem item)
        {
            // Detaching with destroy set both removes the view object and invalidates any pending
            // prefab load for the item.
            DetachView(item, true);
            registeredObjects.Remove(item);
        }

        internal void LoadObjects(IEnumerable<MapItem> items)
        {
            foreach (MapItem item in items)
            {
                LoadObject(item);
            }
        }

        internal void LoadObject(MapItem item)
        {
            // Only items that already have a view are positioned. Item X maps to world x, item Y
            // to world z, and height is 0; the heading comes from the item's level through
            // FacingToHeading.
            if (contacts.Context().Contains(item))
            {
                ButterflyBody body = contacts.Context().Fetch(item);
                body.ApplyPosition(new ClientConfig(item.GetX(), 0, item.GetY()));
                body.ApplyHeading(TileObjectDisplayObjectBase.FacingToHeading(item.GetLevel()));
            }
        }

        internal bool IsLoaded(MapItem item)
        {
            return registeredObjects.Contains(item);
        }

        internal ButterflyBody GetViewOf(MapItem item)
        {
            return contacts.Context().Fetch(item);
        }

        internal void RequestPrefab(MapItem item, string prefabName, ushort variant)
        {
            // CreateEntry invalidates any earlier request for the item, so only this request's
            // result can be attached.
            LoadEntry entry = CreateEntry(item);
            // A single item is requested with one-element parallel arrays, and the entry rides
            // along as callback state, coming back in OnPrefabsLoaded.
            TileLoader.LoadEntries(new MapItem[] { item }, new string[] { prefabName }, new ushort[] { variant }, new Callback<GameObject>(OnPrefabsLoaded), new object[] { entry }, contacts.Store());
        }

        private void AttachView(MapItem item, ButterflyBody view)
        {
            view.AttachToContainer(animationSink);
            contacts.Context().Store(item, view);
        }

        private void DetachView(MapItem item, bool destroy)
        {
            // Invalidating first means detaching an item also cancels an in-flight prefab load for
            // it.
            InvalidateEntry(item);
            if (contacts.Context().Contains(item))
            {
                ButterflyBody view = contacts.Context().Extract(item);
                if (destroy)
                {
                    // With destroy false the view survives extraction, which TransferView relies
                    // on to reattach it elsewhere.
                    view.Remove4();
                }
            }
        }

        private void TransferView(MapItem from, MapItem to)
        {
            if (contacts.Context().Contains(from))
            {
                // The view is fetched before DetachView because detaching extracts it from the
                // context.
                ButterflyBody view = contacts.Context().Fetch(from);
                DetachView(from, false);
                AttachView(to, view);
            }
        }

        private void OnPrefabsLoaded(Dictionary<string, GameObject> prefabs, object[] states)
        {
            int index = 0;
            foreach (var pair in prefabs)
            {
                // States are matched to prefabs by enumeration position, so the nth prefab pairs
                // with the nth state.
                LoadEntry entry = states[index++] as LoadEntry;
                // A stale entry's GameObject is destroyed instead of being attached.
                if (entry.isCurrent)
                {
                    TileObjectDisplayObjectBase display = UnityGameObjectHelper.FindComponent<TileObjectDisplayObjectBase>(pair.Value, true);
                    MapItem item = display.GetModel();
                    // An existing view for the same model is destroyed and unregistered first,
                    // then the model is re-added to the list, so the item ends up with exactly the
                    // new view.
                    if (contacts.Context().Contains(item))
                    {
                        UnregisterObject(item);
                    }
                    AttachView(item, display);
                    if (!registeredObjects.Contains(item))
                    {
                        registeredObjects.Add(item);
                    }
                    LoadObject(item);
                    tileLoaded?.Invoke(this, new TileLoadedEventArgs(item, display));
                }
                else
                {
                    UnityEngine.Object.Destroy(pair.Value);
                }
            }
        }

        private void OnWindowInput(object sender, WidgetWindow.WindowInputEventArgs args)
        {
            // Only taps classed as Miss are handled here.
            if (args.Input().GetPressKind() == TapDetector.PressKind.Miss)
            {
                Ray ray = contacts.Cache().GetCamera().ScreenPointToRay(args.Input().GetPointerScreen());
                IEnumerable<PickResult> hits = RayPicker.PickAll(ray, contacts.Cache().GetCamera().GetLayerMask());
                SecondaryItem root = ((Context<WorldPresenter>)presenter).GetModels().Get<TrackedItems>().Root();
                foreach (var hit in hits)
                {
                    var display = UnityComponentHelper.FindComponent<TileObjectDisplayObjectBase>(hit.Target, true);
                    if (null != display && null != display.GetModel())
                    {
                        // A display whose model cannot fit the tracked root is skipped and the
                        // next hit is tried.
                        if (!display.GetModel().CanFitShape(root))
                        {
                            continue;
                        }
                        // The input is marked handled before moving, so it is consumed even though
                        // only the first fitting display is moved.
                        args.MarkHandled();
                        display.GetPosition();
                        Vector3 origin = ray.origin;
                        // The ray origin's z is zeroed before the isometric transform. The
                        // presenter is then given the difference between that transformed point
                        // and the display's current position.
                        origin.z = 0;
                        ClientConfig position = UnityConfig.IsometricTransform.Transform(UnityConversionHelper.UnityToCommon(origin));
                        presenter.MoveObject(display.GetModel(), position - display.GetPosition());
                        return;
                    }
                    // The first hit with no model display ends the search without moving anything.
                    return;
                }
            }
        }

        private LoadEntry CreateEntry(MapItem item)
        {
            LoadEntry entry = new LoadEntry() { entryObject = item, isCurrent = true };
            InvalidateEntry(item);
            // The new entry replaces any existing one for the item, after the old one has been
            // marked stale.
            if (!entries.ContainsKey(item))
            {
                entries.Add(item, entry);
            }
            else
            {
                entries[item] = entry;
            }
            return entry;
        }

        private void InvalidateEntry(MapItem item)
        {
            if (entries.ContainsKey(item))
            {
                entries[item].isCurrent = false;
            }
        }

        /// <summary>
        /// Token that ties a prefab load to the request that started it; isCurrent turns false once
        /// a newer request or a detach supersedes it.
        /// </summary>
        private class LoadEntry
        {
            public MapItem entryObject;
            public bool isCurrent;

            public LoadEntry()
            {
            }
        }

        /// <summary>
        /// Carries the item and its newly attached display to tileLoaded handlers.
        /// </summary>
        public class TileLoadedEventArgs : EventArgs
        {
            private QuantifiedNode subject;
            private ButterflyBody display;

            public TileLoadedEventArgs(QuantifiedNode subject, ButterflyBody display)
            {
                SetSubject(subject);
                SetDisplay(display);
            }

            public QuantifiedNode Subject()
            {
                return subject;
            }

            private void SetSubject(QuantifiedNode value)
            {
                subject = value;
            }

            public ButterflyBody Display()
            {
                return display;
            }

            private void SetDisplay(ButterflyBody value)
            {
                display = value;
            }
        }
    }
}
