/*
 * Manages placement of map items in a cache-backed scene by turning calls into bus commands. The
 * constructor registers a tracked-items engine with the host's services and subscribes handlers
 * for fourteen request keys, and Dispose undoes both, so the two lists must stay in step. Load,
 * Fetch, Query and Save each send an ItemQueryRequest and do their work inside its callback; Load
 * and Fetch merge each item and place it through Insert under a lock. Dispatch picks one of the
 * shared static tick rules by item category, and Attach gives each placement a fresh default rule
 * set.
 */
using System;
using System.Collections.Generic;

namespace Sessions
{
    public sealed class CacheSession : Commands.CacheBase, IDisposable
    {
        /// <summary>
        /// Tracked-items engine created per session and registered as a service; handlers reach it
        /// directly to apply appearance and style.
        /// </summary>
        internal readonly Archive.TrackedItems engine;

        /// <summary>
        /// These tick rules are static, so one instance of each is shared by every session, and
        /// Dispatch sets its context to the current bus just before sending it.
        /// </summary>
        private static TickRuleBase scaledShortPolicy = new Nodes.ScaledShortPolicy();

        private static TickRuleBase standardPolicy = new Nodes.StandardPolicy();

        private static TickRuleBase scaledPolicy = new Nodes.ScaledPolicy();

        private static TickRuleBase shortPolicy = new Nodes.ShortPolicy();

        private static TickRuleBase simplePolicy = new Nodes.SimplePolicy();

        private static TickRuleBase nestedPolicy = new Collections.NestedPolicy();

        private static TickRuleBase basicPolicy = new Collections.BasicPolicy();

        private static TickRuleBase onlyClockPolicy = new Collections.OnlyClockPolicy();

        private static TickRuleBase releasePolicy = new Collections.ReleasePolicy();

        private static TickRuleBase releaseAfterCheckPolicy = new Collections.ReleaseAfterCheckPolicy();

        private static TickRuleBase releaseSequencePolicy = new Collections.ReleaseSequencePolicy();

        private static TickRuleBase releaseOnlyPolicy = new Collections.ReleaseOnlyPolicy();

        private static TickRuleBase defaultNodePolicy = new Nodes.DefaultNodePolicy();

        private static TickRuleBase standardTickRule = new Collections.StandardTickRule();

        private static TickRuleBase basicTickRule = new Collections.BasicTickRule();

        /// <summary>
        /// Service key used to look up the cache source each time Cache is read.
        /// </summary>
        private readonly string cacheKey;

        /// <summary>
        /// Serializes Insert's fit check and coordinate updates.
        /// </summary>
        private readonly object syncRoot = new object();

        private readonly Logging.Host host;

        /// <summary>
        /// Looked up afresh on every access, so it is null whenever no audio source is registered
        /// under the key; Insert and Refresh check for that.
        /// </summary>
        internal Configuration.IAudioSource Cache
        {
            get
            {
                return host.Services().Find(cacheKey) as Configuration.IAudioSource;
            }
        }

        public CacheSession(Logging.Host owner, string key)
        {
            host = owner;
            cacheKey = key;
            engine = new Archive.TrackedItems();
            // Registered by type, which is how Dispose removes it again.
            host.Services().Register(engine);
            host.Bus().Subscribe(App.Actions.EventKey<Messages.AssignRequest>.Key, new Collections.AssignHandler(this));
            host.Bus().Subscribe(App.Actions.EventKey<Messages.DeleteRequest>.Key, new Handlers.DeleteHandler(this));
            // One handler type serves the place-many, place and remove keys, each with its own
            // instance.
            host.Bus().Subscribe(App.Actions.EventKey<Messages.PlaceManyRequest>.Key, new Handlers.PlaceHandler(this));
            host.Bus().Subscribe(App.Actions.EventKey<Messages.MoveRequest>.Key, new Handlers.MoveHandler(this));
            host.Bus().Subscribe(App.Actions.EventKey<Messages.PlaceRequest>.Key, new Handlers.PlaceHandler(this));
            host.Bus().Subscribe(App.Actions.EventKey<Messages.RemoveRequest>.Key, new Handlers.PlaceHandler(this));
            host.Bus().Subscribe(App.Actions.EventKey<Messages.ReplaceRequest>.Key, new Handlers.ReplaceHandler(this));
            host.Bus().Subscribe(App.Actions.EventKey<Messages.InsertRequest>.Key, new Handlers.InsertHandler(this));
            host.Bus().Subscribe(App.Actions.EventKey<Messages.BatchRequest>.Key, new Collections.BatchRequestHandler(this));
            host.Bus().Subscribe(App.Actions.EventKey<Messages.LoadRequest>.Key, new Collections.LoadRequestHandler(this));
            host.Bus().Subscribe(App.Actions.EventKey<Messages.RefreshRequest>.Key, new Collections.RefreshHandler(this));
            host.Bus().Subscribe(App.Actions.EventKey<Messages.QueryRequest>.Key, new Handlers.QueryHandler(this));
            // Connect and disconnect also share one handler type.
            host.Bus().Subscribe(App.Actions.EventKey<Messages.ConnectRequest>.Key, new Collections.ConnectionHandler(this));
            host.Bus().Subscribe(App.Actions.EventKey<Messages.DisconnectRequest>.Key, new Collections.ConnectionHandler(this));
        }

        public void Dispose()
        {
            host.Bus().Unsubscribe(
                App.Actions.EventKey<Messages.AssignRequest>.Key,
                App.Actions.EventKey<Messages.DeleteRequest>.Key,
                App.Actions.EventKey<Messages.PlaceManyRequest>.Key,
                App.Actions.EventKey<Messages.MoveRequest>.Key,
                App.Actions.EventKey<Messages.PlaceRequest>.Key,
                App.Actions.EventKey<Messages.RemoveRequest>.Key,
                App.Actions.EventKey<Messages.ReplaceRequest>.Key,
                App.Actions.EventKey<Messages.InsertRequest>.Key,
                App.Actions.EventKey<Messages.BatchRequest>.Key,
                App.Actions.EventKey<Messages.LoadRequest>.Key,
                App.Actions.EventKey<Messages.RefreshRequest>.Key,
                App.Actions.EventKey<Messages.QueryRequest>.Key,
                App.Actions.EventKey<Messages.ConnectRequest>.Key,
                App.Actions.EventKey<Messages.DisconnectRequest>.Key);
            // Unregisters by type, matching the registration in the constructor.
            host.Services().Unregister<Archive.TrackedItems>();
        }

        /// <summary>
        /// Places an item at x, y and level inside a scope. The item must be non-null and of kind
        /// 0. When the cache is available, the first rank in its clip that contains the item
        /// becomes the item's current group. For example, with a null scope and the item found in
        /// rank G, G becomes the target, no SetItemCommand is sent, and the item's old coordinates
        /// are passed to PlaceItem.
        /// </summary>
        internal void Insert(Nodes.MapItem item, AnimationData.SecondaryItem scope, int x, int y, byte level, Nodes.MapItem origin = null)
        {
            if (null == item)
            {
                throw new ArgumentNullException(Text2.Messages2.ItemRequired());
            }
            if (0 != ((MessageBase)item).GetKind())
            {
                throw new ArgumentException(Text2.Messages2.ItemKindInvalid());
            }
            Nodes.NodeGroup2 group = null;
            if (null != Cache)
            {
                var ranks = Cache.GetClip().Ranks();
                group = Algorithms.Enumerables.FirstOrDefault(ranks, candidate => candidate.Contains2(item));
            }
            // The as-cast binds tighter than ??, so the group is used only when scope is null, and
            // if both are missing the call fails before taking the lock.
            var target = scope ?? group as AnimationData.SecondaryItem;
            if (null == target)
            {
                throw new NullReferenceException(Text2.Messages2.ScopeMissing());
            }
            lock (syncRoot)
            {
                // The fit check and the coordinate writes share the lock, so two Insert calls on
                // this session cannot interleave between them.
                var fits = item.FitsAmongNeighbors(target, x, y);
                if (fits)
                {
                    int? previousX = null, previousY = null;
                    byte? previousLevel = null;
                    // Previous coordinates are recorded only for an item already in a group;
                    // otherwise PlaceItem receives nulls.
                    if (null != group)
                    {
                        previousX = item.GetX();
                        previousY = item.GetY();
                        previousLevel = item.GetLevel();
                    }
                    item.SetX(x);
                    item.SetY(y);
                    item.SetLevel(level);
                    // The command is sent only when the target differs from the current group,
                    // which includes every case where the item had no group.
                    if (!target.Equals(group))
                    {
                        host.Bus().Send(new Commands.SetItemCommand { Item = item, Value = target, AutoRelease = true });
                    }
                    // The tier rises by one on every successful placement, before the engine
                    // records it.
                    item.SetTier(item.GetTier() + 1);
                    this.engine.PlaceItem(target, item, origin, group, previousX, previousY, previousLevel);
                }
                else
                {
                    throw new InvalidOperationException(Text2.Messages2.PlacementInvalid());
                }
            }
        }

        /// <summary>
        /// Requests the items behind a source and, for each map item returned, merges the source's
        /// bindings into it and places it at the same x, y and level. Non-map items are skipped.
        /// The list is filled inside the callback, so it holds items only once that callback has
        /// run.
        /// </summary>
        internal IEnumerable<Nodes.MapItem> Load(Nodes.Unit source, AnimationData.SecondaryItem scope, int x, int y, byte level)
        {
            var loaded = new List<Nodes.MapItem>();
            host.Bus().Send(new Commands.ItemQueryRequest
            {
                Item = source,
                Callback = (succeeded, items) =>
                {
                    foreach (var node in items)
                    {
                        var item = node as Nodes.MapItem;
                        if (null != item)
                        {
                            this.Merge(item, source);
                            Insert(item, scope, x, y, level, null);
                            loaded.Add(item);
                        }
                    }
                }
            });
            return loaded;
        }

        /// <summary>
        /// Replaces an existing item with one built from a source that must describe exactly one
        /// node. The old item is discarded first. Unless detached, the old item is appended to the
        /// new item's path nodes and the new item to the old item's parent. The new item is then
        /// merged and placed at the old coordinates with the old item as origin. The result stays
        /// null until the callback runs, and stays null if the first entry is not a map item.
        /// </summary>
        internal Nodes.MapItem Fetch(Nodes.Unit source, AnimationData.SecondaryItem scope, Nodes.MapItem original, bool detached)
        {
            if (1 != source.GetNode())
            {
                throw new ArgumentException(Text2.Messages2.SingleItemExpected());
            }
            Nodes.MapItem result = null;
            host.Bus().Send(new Commands.ItemQueryRequest
            {
                Item = source,
                Callback = (succeeded, items) =>
                {
                    var item = items[0] as Nodes.MapItem;
                    if (null != item)
                    {
                        this.Discard(original);
                        if (!detached)
                        {
                            item.GetPathNodes().Append(original);
                            original.GetParent().Append(item);
                        }
                        this.Merge(item, source);
                        Insert(item, scope, original.GetX(), original.GetY(), original.GetLevel(), original);
                        result = item;
                    }
                }
            });
            return result;
        }

        /// <summary>
        /// Only sends a release command; nothing local is changed.
        /// </summary>
        internal void Remove(Nodes.MapItem item)
        {
            host.Bus().Send(new Commands.ReleaseItemCommand { Item = item });
        }

        /// <summary>
        /// Cancels the item's job, removes the item and checks its index, in that order, as
        /// separate commands; the removal and the check are flagged to auto-release.
        /// </summary>
        internal void Discard(Nodes.MapItem item)
        {
            if (null == item)
            {
                throw new ArgumentNullException(Text2.Messages2.ItemRequired());
            }
            host.Bus().Send(new Commands.JobCancelRequest { Job = item });
            host.Bus().Send(new Commands.RemoveItemCommand
            {
                Item = item,
                AutoRelease = true
            });
            host.Bus().Send(new Commands.CheckItemCommand { Id = item.Index, AutoRelease = true });
        }

        /// <summary>
        /// Keeps only the placement entries from the query result, in their returned order, and
        /// fills the list inside the callback.
        /// </summary>
        internal IEnumerable<Nodes.Placement> Query(Nodes.Unit source, AnimationData.SecondaryItem scope)
        {
            var placements = new List<Nodes.Placement>();
            host.Bus().Send(new Commands.ItemQueryRequest
            {
                Item = source,
                Callback = (succeeded, items) =>
                {
                    for (var index = 0; index < items.Count; ++index)
                    {
                        var placement = items[index] as Nodes.Placement;
                        if (null != placement)
                        {
                            placements.Add(placement);
                        }
                    }
                }
            });
            return placements;
        }

        /// <summary>
        /// Re-dispatches tick rules for every map item described by each counter in the cache clip,
        /// and does nothing while no cache is registered.
        /// </summary>
        internal void Refresh()
        {
            if (null != Cache)
            {
                foreach (AnimationData.SecondaryItem secondary in Cache.GetClip().Counters())
                {
                    foreach (Handlers.QuantifiedNode node in secondary.Describe())
                    {
                        var item = node as Nodes.MapItem;
                        if (null != item)
                        {
                            Dispatch(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validates before sending anything. The source and container must be non-null, the
        /// source's bonus category must be Storable, and some storable item list of the container
        /// must contain that bonus. Only after a successful query is a BasicRequest sent, with the
        /// page (or the container if no page is given) wrapped as its context and the container as
        /// source.
        /// </summary>
        internal void Save(Nodes.Unit source, AnimationData.TimedNode container, AnimationData.TimedNode page = null)
        {
            Algorithms.Guard.NotNull(source, Text2.Messages2.SourceRequired());
            Algorithms.Guard.NotNull(container, Text2.Messages2.ContainerRequired());
            var target = page ?? container;
            if (source.GetBonus().Category != Core.ShortcutKey.Storable)
            {
                throw new ArgumentException(string.Format(Text2.Messages2.CategoryNotSupported(), source.GetBonus().Category));
            }
            if (!Algorithms.Enumerables.Any(container.BuildItemMap(Core.ShortcutKey.Storable).Values, items => items.Contains(source.GetBonus())))
            {
                throw new InvalidOperationException(Text2.Messages2.ContainerRejectsItem());
            }
            host.Bus().Send(new Commands.ItemQueryRequest
            {
                Item = source,
                Callback = (succeeded, items) =>
                {
                    if (succeeded)
                    {
                        host.Bus().Send(new Commands.BasicRequest { Context = new PageReference(target), Source = container });
                    }
                }
            });
        }

        /// <summary>
        /// Merges the source's bindings into the item through a bus command.
        /// </summary>
        private void Merge(Nodes.MapItem item, Nodes.Unit source)
        {
            host.Bus().Send(new Commands.MergeItemsCommand
            {
                Items = source.bindings,
                Item = item
            });
        }

        /// <summary>
        /// Chooses a tick rule from the item's footprint category and sends it with the item as a
        /// JobRequest. Timed nodes get a rule only for crop, tree, animal, pet, flower, bush and
        /// hive, so a timed node of any other category leaves the rule null and nothing is sent.
        /// Other items always get a rule, falling back to the clock-only policy.
        /// </summary>
        internal void Dispatch(Nodes.MapItem item)
        {
            TickRuleBase rule = null;
            var category = item.GetFootprint().Category;
            var timed = item as AnimationData.TimedNode;
            if (null != timed)
            {
                if (category == Core.ShortcutKey.Crop)
                {
                    rule = scaledShortPolicy;
                }
                else if (category == Core.ShortcutKey.Tree)
                {
                    rule = standardPolicy;
                }
                else if (category == Core.ShortcutKey.Animal || category == Core.ShortcutKey.Pet)
                {
                    rule = scaledPolicy;
                }
                else if (category == Core.ShortcutKey.Flower)
                {
                    rule = simplePolicy;
                }
                else if (category == Core.ShortcutKey.Bush)
                {
                    rule = shortPolicy;
                }
                else if (category == Core.ShortcutKey.Hive)
                {
                    rule = defaultNodePolicy;
                }
            }
            else if (category == Core.ShortcutKey.Road)
            {
                rule = nestedPolicy;
            }
            else if ((category == Core.ShortcutKey.Fence || category == Core.ShortcutKey.Wall))
            {
                rule = basicPolicy;
            }
            else if (category == Core.ShortcutKey.Building)
            {
                // For buildings, the requirement display name decides the rule: the basic name
                // gives the basic policy, the checked name gives the release-after-check policy,
                // and any other name gives the plain release policy.
                rule = ((RequirementNode)item.GetFootprint()).DisplayName == Text2.Messages2.BasicRequirementName() ? basicPolicy : (((RequirementNode)item.GetFootprint()).DisplayName == Text2.Messages2.CheckedRequirementName() ? releaseAfterCheckPolicy : releasePolicy);
            }
            else if (category == Core.ShortcutKey.Monument)
            {
                rule = releaseSequencePolicy;
            }
            else if (category == Core.ShortcutKey.Pond)
            {
                rule = releaseOnlyPolicy;
            }
            else if (category == Core.ShortcutKey.Factory)
            {
                rule = standardTickRule;
            }
            else if (category == Core.ShortcutKey.Workshop)
            {
                rule = basicTickRule;
            }
            else if (category == Core.ShortcutKey.Shop || category == Core.ShortcutKey.Market)
            {
                rule = standardTickRule;
            }
            else
            {
                rule = onlyClockPolicy;
            }
            if (null != rule)
            {
                // SetContext is called on the shared static instance itself each time that rule is
                // chosen.
                rule.SetContext(host.Bus());
                host.Bus().Send(new Commands.JobRequest
                {
                    Job = item,
                    Options = rule
                });
            }
        }

        /// <summary>
        /// Unlike Dispatch, creates a new default rule set for each placement, owned by the current
        /// bus, and sends it in a PlacementRequest.
        /// </summary>
        internal void Attach(Nodes.Placement placement)
        {
            var rules = new Collections.DefaultRuleSet();
            rules.SetOwner(host.Bus());
            host.Bus().Send(new Commands.PlacementRequest
            {
                Node = placement,
                Options = rules
            });
        }
    }
}
