using System;
using System.Collections.Generic;
using System.Linq;
using Logging;
using App.Core;
using Commands;
using Core;
using Configuration;
using App.Threading;
using App.Scenery;
using App.Actions;
using Algorithms;
using Collections;
using Handlers;
using Nodes;

namespace Sessions
{
    /* Manages a game world populated with items and their attachments. */
    public sealed class PathPlanner : CacheBase, IDisposable
    {
        /// <summary> Used to prevent possible infinite loops when resolving attachments. </summary>
        internal const int MaxDepth = 5;

        #region Static Data

        internal const Int64 ZeroTicks = 0L;

        internal const Int64 ZeroDelay = 0L;

        #endregion

        #region Instance Data

        internal readonly ItemTracker session;

        private readonly Host core;
        private readonly System.Object sync;
        private readonly Func<Int64> clock;
        private readonly CallbackScheduler scheduler;
        private Random random;

        #endregion

        /// <inheritdoc />
        public PathPlanner(Host core, ObjectContext context, CallbackScheduler scheduler, CacheStore store, Func<Int64> clock, UInt32 flags)
        {
            // The only lock in this class guards the page update in Consume; every other path runs
            // unlocked.
            this.sync = new object();

            this.core = core;
            this.clock = clock;
            this.scheduler = scheduler;

            this.random = new Random();
            this.session = new ItemTracker(context, store, flags);

            // The tracker receives the clock's value before it is handed to the core; after that,
            // only OnClockTick updates it in this class.
            this.session.SetTicks(this.clock.Invoke());
            this.core.a().A(this.session);

            // The scheduler is optional; without it neither the clock update nor the tracked-item
            // flush ever runs.
            if(null != this.scheduler)
            {
                this.scheduler.Schedule(this.OnClockTick);
                this.scheduler.Schedule(this.OnFlushTick);
            }
            // Each key gets its own handler instance, even where several keys share a handler
            // type.
            this.core.A().RegisterHandler(EventKey<UpdateItemsCommand>.BCc, new ApplyItemsHandler(this));
            this.core.A().RegisterHandler(EventKey<UpdateItemCommand>.BCc, new ApplyItemsHandler(this));
            this.core.A().RegisterHandler(EventKey<RemoveItemsCommand>.BCc, new ApplyItemsHandler(this));

            this.core.A().RegisterHandler(EventKey<AddItemsCommand>.BCc, new AddItemsHandler(this));
            this.core.A().RegisterHandler(EventKey<FetchRecordsCommand>.BCc, new FetchRecordsHandler(this));
            this.core.A().RegisterHandler(EventKey<CheckItemCommand>.BCc, new CheckItemHandler(this));
            this.core.A().RegisterHandler(EventKey<RemoveItemIdsCommand>.BCc, new CheckItemHandler(this));
            this.core.A().RegisterHandler(EventKey<SetItemCommand>.BCc, new SetItemHandler(this));
            this.core.A().RegisterHandler(EventKey<RemoveItemCommand>.BCc, new RemoveItemHandler(this));
            this.core.A().RegisterHandler(EventKey<TryLockCommand>.BCc, new TryLockHandler(this));
            this.core.A().RegisterHandler(EventKey<ClearCommand>.BCc, new ClearHandler(this));
            this.core.A().RegisterHandler(EventKey<FlushCommand>.BCc, new FlushHandler2(this));
            this.core.A().RegisterHandler(EventKey<ExpireAfterCommand>.BCc, new ExpiryHandler(this));
            this.core.A().RegisterHandler(EventKey<ExpireAtCommand>.BCc, new ExpiryHandler(this));
            this.core.A().RegisterHandler(EventKey<MergeItemsCommand>.BCc, new ItemOperationsHandler(this));
            this.core.A().RegisterHandler(EventKey<ReleaseItemCommand>.BCc, new ItemOperationsHandler(this));
            this.core.A().RegisterHandler(EventKey<DiscardItemCommand>.BCc, new ItemOperationsHandler(this));
        }
        
        /// <inheritdoc />
        public void Dispose()
        {
            // This list has to stay in step with the constructor's registrations, key for key.
            this.core.A().Unregister(new string[]
            {
                EventKey<UpdateItemsCommand> .BCc,
                EventKey<UpdateItemCommand> .BCc,
                EventKey<RemoveItemsCommand> .BCc,
                EventKey<AddItemsCommand> .BCc,
                EventKey<FetchRecordsCommand> .BCc,
                EventKey<CheckItemCommand> .BCc,
                EventKey<RemoveItemIdsCommand> .BCc,
                EventKey<SetItemCommand> .BCc,
                EventKey<RemoveItemCommand> .BCc,
                EventKey<TryLockCommand> .BCc,
                EventKey<ClearCommand> .BCc,
                EventKey<FlushCommand> .BCc,
                EventKey<ExpireAfterCommand> .BCc,
                EventKey<ExpireAtCommand> .BCc,
                EventKey<MergeItemsCommand> .BCc,
                EventKey<ReleaseItemCommand> .BCc,
                EventKey<DiscardItemCommand> .BCc
            });

            if(null != this.scheduler)
            {
                this.scheduler.Unschedule(this.OnClockTick);
                this.scheduler.Unschedule(this.OnFlushTick);
            }
          
            this.core.a().a<ItemTracker>();
        }

        #region Activity Subject Processors

        /// <summary>
        ///   <para> Internal use only. </para>
        ///   <para>
        ///     Act using all <see cref="MappedEntry"/> effects.
        ///   </para>
        /// </summary>
        /// <param name="effects"> A collection of <see cref="MappedEntry"/> effects. </param>
        /// <param name="product"> The committed <see cref="QuantifiedNode"/> product, if any. </param>
        /// <param name="deltaAge"> The server uptime age delta. </param>
        internal void ScheduleNodes(ICollection<MappedEntry> effects, QuantifiedNode product, Single deltaAge, Boolean attach = true)
        {
            // Only effects are required; a null product skips the final SendReference, but the
            // spawning still happens.
            if(null == effects) throw new ArgumentNullException(Text2.Messages2.sr());

            List<MappedEntry.ParentLink> updates = new List<MappedEntry.ParentLink>();

            foreach(MappedEntry effect in effects)
            {
                // An effect that fails its requirements drops its whole follow-up chain as well.
                if(!effect.MeetsRequirements(this.session.GetClip()))continue;

                List<MappedEntry> actions = new List<MappedEntry>();
                this.CollectChain(effect, actions);

                foreach(MappedEntry action in actions)
                {
                    // Entries without a parent are skipped: nothing is spawned and no link is
                    // recorded for them.
                    if(null == action.GetParent()) continue;

                    // The scaled value is floored at Revision: a scaled 3 with Revision 5 becomes
                    // 5.
                    Int64 effectAge = action.ScaleCeiling(deltaAge);

                    if(effectAge < action.Revision) effectAge = action.Revision;

                    // The age doubles as the spawn quantity for the parent's type, so an age of 5
                    // spawns 5 instances (or one StatisticsRecord of 5 for a ValueRange type) plus
                    // their linked children. An invalid type spawns nothing.
                    this.ResolvePathsWithDelay(action.GetParent().Id, effectAge, 0L, 0L);

                    // Only entries whose IsEnabled is explicitly false are linked; null and true
                    // are not.
                    if(attach && null != action.IsEnabled && !action.IsEnabled.Value)
                    {
                        updates.Add(new MappedEntry.ParentLink {Parent = action.GetParent(), Offset = effectAge});
                    }
                }
            }

            // SendReference is called even when no links were collected.
            if(attach && null != product)
            {
                this.session.SendReference(updates, product);
            }
        }

        /// <summary>
        /// <para> Internal use only. </para>
        /// <para>
        ///  Act using all <see cref="MappedEntry"/> effects.
        /// </para>
        /// </summary>
        /// <param name="effects"> A collection of <see cref="MappedEntry"/> effects. </param>
        /// <param name="product"> The committed <see cref="QuantifiedNode"/> product. </param>
        /// <param name="deltaAge"> The server uptime age delta. </param>
        /// <param name="attach">Attach the effects, default value true</param>
        internal void ScheduleNodesChecked(ICollection<MappedEntry> effects, QuantifiedNode product, Single deltaAge, Boolean attach = true)
        {
            if(null == effects) throw new ArgumentNullException(Text2.Messages2.sr());
            // Unlike ScheduleNodes, a product is required here because every spawn is linked to
            // it.
            if(null == product) throw new ArgumentNullException(Text2.Messages2.sS());

            List<MappedEntry.ParentLink> updates = new List<MappedEntry.ParentLink>();

            foreach(MappedEntry effect in effects)
            {
                // Type validation throws StackOverflowException for a definition chain that is too
                // deep, and nothing here catches it.
                if(!effect.MeetsRequirements(this.session.GetClip()) || !this.IsTypeValid(effect.Id)) continue;

                List<MappedEntry> actions = new List<MappedEntry>();
                // With slotted set, follow-ups whose types fail validation are also left out of
                // the chain.
                this.CollectChain(effect, actions, true);

                foreach(MappedEntry action in actions)
                {
                    Int64 effectAge = action.ScaleCeiling(deltaAge);

                    if(effectAge < action.Revision) effectAge = action.Revision;

                    // Spawns Multiplier instances linked to the product; effectAge is used only as
                    // the link offset below.
                    List<QuantifiedNode> clones = this.SpawnLinked(action, product);

                    if(null != clones)
                    {
                        // The links of the new clones are expanded recursively with realm 0.
                        this.ExpandLinks(clones, 0L);
                    }

                    if(attach && null != action.IsEnabled && !action.IsEnabled.Value)
                    {
                        updates.Add(new MappedEntry.ParentLink {Parent = action.GetParent(), Offset = effectAge});
                    }
                }
            }

            if(attach)
            {
                this.session.SendReference(updates, product);
            }
        }

        /// <summary>
        /// <para> Internal use only. </para>
        /// <para> Populate a collection with an effect and a randomly chosen chain of follow-up effects. </para>
        /// </summary>
        /// <param name="effect"> The effect. </param>
        /// <param name="atchs"> A collection receiving all effects and attachments. </param>
        /// <param name="slotted"> Collect only effects whose type resolves.</param>
        private void CollectChain(MappedEntry effect, ICollection<MappedEntry> atchs, Boolean slotted = false)
        {
            // The starting effect is always first in the chain, whatever the checks below decide.
            atchs.Add(effect);

            if(0 == effect.GetSecondaryNodes().Count) return;

            // Threshold acts as a percent chance to continue. NextDouble()*100 lies in [0, 100), so
            // Threshold 25 continues about a quarter of the time, and 100 or more always continues.
            // With no extra, the chain always continues.
            if(null != effect.GetExtra() && 100d * this.random.NextDouble() > effect.GetExtra().Threshold) return;

            // Follow-ups are filtered before picking, so a failed requirement ends the chain only
            // when every candidate fails.
            Dictionary<MappedEntry, Double> hash = effect.GetSecondaryNodes().Where(
                (item) => item.Key.MeetsRequirements(this.session.GetClip()) && (!slotted || this.IsTypeValid(item.Key.Id))).ToDictionary(
                (item) => item.Key,
                (item) => item.Value
            );

            if(0 == hash.Count) return;

            // The filtered weights and the shared Random go to MathUtil.Random, and recursion continues
            // from its result with the same slotted setting. There is no depth limit: the chain
            // ends only with no follow-ups, the chance check or an empty filter.
            MappedEntry selected = MathUtil.Random(hash, this.random);

            this.CollectChain(selected, atchs, slotted);
        }

        #region Product Instancing

        /// <summary>
        /// <para> Internal use only. </para>
        /// <para> Returns a list of new <paramref name="type"/> instances with <paramref name="quantity"/> initial value. </para>
        /// </summary>
        /// <returns> A list of new <paramref name="type"/> instances. </returns>
        internal List<QuantifiedNode> ResolvePaths(UInt32 type, Int64 quantity, Int64 realm = 0L)
        {
            // Same as ResolvePathsWithDelay with owner 0.
            return this.ResolvePathsWithDelay(type, quantity, 0L, realm);
        }

        /// <summary>
        /// <para> Internal use only. </para>
        /// <para> Returns a list of new <paramref name="type"/> instances with <paramref name="quantity"/> initial value, including their linked instances. </para>
        /// </summary>
        /// <returns> A list of new <paramref name="type"/> instances. </returns>
        internal List<QuantifiedNode> ResolvePathsWithDelay(UInt32 type, Int64 quantity, Int64 owner, Int64 realm)
        {
            List<QuantifiedNode> instances = new List<QuantifiedNode>();

            // An invalid type yields an empty list rather than an exception; only the depth
            // exception from IsTypeValid escapes.
            if(this.IsTypeValid(type))
            {
                List<QuantifiedNode> spawns = this.SpawnInstances(type, quantity, owner);

                if(null != spawns)
                {
                    // Only positive realms stamp, and only the top-level spawns are stamped, not
                    // their linked children.
                    if(0 < realm)
                    {
                        foreach(QuantifiedNode product in spawns)
                        {
                            this.session.Stamp(product, realm);
                        }
                    }

                    instances.AddRange(spawns);

                    // The owner is passed as the realm argument of ExpandLinks and ends up as the
                    // owner of every linked spawn.
                    List<QuantifiedNode> attachments = this.ExpandLinks(spawns, owner);

                    if(null != attachments)
                    {
                        instances.AddRange(attachments);
                    }
                }
            }

            return instances;
        }

        /// <summary>
        /// Creates quantity instances of one type without expanding links. An undefined type throws
        /// ArgumentException.
        /// </summary>
        private List<QuantifiedNode> SpawnInstances(UInt32 type, Int64 quantity, Int64 owner)
        {
            RequirementNode node = this.session.GetClip().Store.Section1().Find(type);

            if(null == node) throw new ArgumentException(string.Format(Text2.Messages2.ss(), type, owner));

            List<QuantifiedNode> instances = new List<QuantifiedNode>();

            ValueRange range = node as ValueRange;

            // A ValueRange type becomes one StatisticsRecord holding the whole quantity. Any other
            // type becomes one instance per unit, so a quantity of 3 gives 3 items.
            if(null != range)
            {
                StatisticsRecord record = this.session.GetClip().Pages().Allocate(range, quantity);

                instances.Add(record);
            }
            else
            {
                // A zero or negative quantity leaves the list empty.
                for(Int32 i = 0; i < quantity; i++)
                {
                    QuantifiedNode item = this.session.Resolve<QuantifiedNode>(node);
                    instances.Add(item);
                }
            }

            // New instances are attached to their reference groups before being returned.
            this.RefreshNodes(instances);

            return instances;
        }

        #endregion

        /// <summary>
        /// <para> Internal use only. </para>
        /// <para> Remove a target item. </para>
        /// </summary>
        /// <returns> True when the all effect removal was successful. </returns>
        internal Boolean IsNodeResolvable(UInt32 target, Int64 quantity = 1)
        {
            // A target missing from the index makes Consume throw ArgumentNullException.
            QuantifiedNode product = this.session.GetClip().Indexes().Lookup(target);

            // Order matters: consumption first, then references, then stats. Consume either
            // returns true or throws. A false from ReleaseReferences skips ReleaseStats.
            return this.Consume(product, quantity) && this.ReleaseReferences(product) && this.ReleaseStats(product);
        }

        private Boolean ReleaseStats(QuantifiedNode product)
        {
            if(null == product) throw new ArgumentNullException(Text2.Messages2.sT());

            Boolean status = true;

            IEnumerable<StatsRecord> targets = this.session.GetClip().Shelves().SetHandle(product);

            foreach(var target in targets)
            {
                // The record is removed before its respawn, so a failed respawn still loses it and
                // only sets status to false.
                this.session.Remove(target);

                // Only argument exceptions become a false result; any other exception propagates
                // and stops the loop.
                try
                {
                    // Re-creates GetContainer() units of type GetValue(), with owner 0 and no link
                    // expansion.
                    this.SpawnInstances(target.GetValue(), target.GetContainer(), 0L);
                }
                catch(ArgumentNullException)
                {
                    status = false;
                }
                catch(ArgumentException)
                {
                    status = false;
                }

            }

            return status;
        }

        private Boolean Consume(QuantifiedNode z, Int64 q)
        {
            if(null == z) throw new ArgumentNullException(Text2.Messages2.dn());
            // Negative quantities are rejected; zero is allowed and passed on.
            if(0 > q) throw new ArgumentException(Text2.Messages2.st());

            //Verify product type

            StatisticsRecord m = z as StatisticsRecord;

            if(null != m)
            {
                // Only the page update is serialized; Handle runs without the lock.
                lock(this.sync)
                {
                    this.session.GetClip().Pages().Shrink(m.GetKind(), q);
                }
            }
            else
            {
                this.session.Handle(z);
            }

            return true;
        }

        /// <summary>
        /// <para> Internal use only. </para>
        /// <para> Release the references of an item and of the items it refers to. </para>
        /// </summary>
        /// <param name="product"> The operation item. </param>
        private Boolean ReleaseReferences(QuantifiedNode product)
        {
            if(null == product) throw new ArgumentNullException(Text2.Messages2.dn());

            Boolean status = true;

            Action<QuantifiedNode> visit = null;
            // Depth first: each referenced item's own references are released before the item is
            // resolved through IsNodeResolvable, which enters this method again for it.
            visit = (o) =>
            {
                IEnumerable<MetricsRecord> references = o.GetParent();

                foreach(MetricsRecord reference in references)
                {
                    // The reference is removed before its target is looked up, so it is gone even
                    // when the target is missing.
                    this.session.Remove(reference);

                    // Argument exceptions from the nested calls mark failure, and the loop moves
                    // on; other exceptions propagate.
                    try
                    {
                        QuantifiedNode target = this.session.GetClip().Indexes().Lookup(reference.GetBonus());

                        if(null != target)
                        {
                            visit(target);
                            this.IsNodeResolvable(reference.GetBonus(), reference.GetContainer());
                        }
                        else
                        {
                            // A missing target is logged and counted as failure; the remaining
                            // references are still processed.
                            status = false;
                            Log.Error(Text2.Messages2.aaY(), Text2.Messages2.aay(), reference, reference.GetBonus(), o);
                        }
                    }
                    catch(ArgumentNullException)
                    {
                        status = false;
                    }
                    catch(ArgumentException)
                    {
                        status = false;
                    }
                }
            };

            visit(product);

            return status;
        }

        /// <summary>
        /// <para> Internal use only. </para>
        /// <para> Act using all <see cref="CostedNode"/> <paramref name="effects"/>. </para>
        /// </summary>
        /// <param name="effects"> A collection of <see cref="CostedNode"/> effects. </param>
        /// <param name="probability"> The execution probability. </param>
        internal Boolean ApplyCharges(IEnumerable<CostedNode> effects, UInt16 probability, Single deltaAge)
        {
            foreach(CostedNode effect in effects)
            {
                // Only ValueRange owners change pages; other owners are skipped, and the result is
                // always true.
                Int64 age = effect.ComputeCost(probability, deltaAge);
                ValueRange item = effect.GetOwner() as ValueRange;

                if(null != item)
                {
                    this.session.GetClip().Pages().Shrink(item, age);
                }
            }

            return true;
        }

        /// <summary>
        /// <para> Internal use only. </para>
        /// <para> Spawn the owner of each <see cref="CostedNode"/> effect. </para>
        /// </summary>
        internal Boolean ApplyChargesDirect(IEnumerable<CostedNode> effects, UInt16 probability, Single deltaAge)
        {
            foreach(CostedNode effect in effects)
            {
                Int64 age = effect.ComputeCost(probability, deltaAge);

                // The cost is the spawn quantity for the owner's type, links included. An invalid
                // type spawns nothing and still returns true.
                this.ResolvePathsWithDelay(effect.GetOwner().Id, age, 0L, 0L);
            }

            return true;
        }

        /// <summary>
        /// <para> Internal use only. </para>
        /// <para> Record a <see cref="StatsRecord"/> for each matching effect on a <see cref="QuantifiedNode"/> product. </para>
        /// </summary>
        internal void QueueTransfers(IEnumerable<CostedNode> effects, Single deltaAge, QuantifiedNode product)
        {
            if(null == product) throw new ArgumentNullException(Text2.Messages2.sT());

            foreach(CostedNode effect in effects)
            {
                // Only jM effects produce a record.
                if(ShortcutKey.jM != effect.Category)
                {
                    continue;
                }

                // The probability is fixed at 1 here.
                Int64 age = effect.ComputeCost(1, deltaAge);
                // Each record carries the cost as value, the owner type as rank and the product
                // index as level.
                StatsRecord op = this.session.Resolve<StatsRecord>(effect);

                op.SetValue(age);
                op.SetRank(effect.GetOwner().Id);
                op.SetLevel(product.Index);
            }
        }

        /// <summary>
        /// <para> Internal use only. </para>
        /// <para> Record a disabled <see cref="StatsRecord"/> for each cost summary. </para>
        /// </summary>
        /// <param name="effects">The cost summaries.</param>
        /// <param name="product">The spawned item.</param>
        internal void QueueReturns(IEnumerable<CostedNode.CostSummary> effects, QuantifiedNode product)
        {
            if(null == product) throw new ArgumentNullException(Text2.Messages2.sT());

            foreach(CostedNode.CostSummary result in effects)
            {
                var op = this.session.Resolve<StatsRecord>(result.item);
                op.SetValue(result.spent);
                op.SetRank(result.GetNode().Id);
                op.SetLevel(product.Index);
                // Return records are created disabled and carry the spent amount, unlike those
                // from QueueTransfers.
                op.SetIsEnabled(false);
            }
        }

        /// <summary>
        /// <para> Internal use only. </para>
        /// <para> Remove any <paramref name="product"/> dependents. </para>
        /// </summary>
        internal void ClearEdges(QuantifiedNode product)
        {
            if(null == product) throw new ArgumentNullException(Text2.Messages2.sT());

            // Records are only removed; nothing is respawned, unlike in ValidateSources.
            IEnumerable<StatsRecord> operations = this.session.GetClip().Shelves().Register(product);

            foreach(StatsRecord operation in operations)
            {
                this.session.Remove(operation);
            }
        }

        /// <summary>
        /// <para> Internal use only. </para>
        /// <para> Unload any <paramref name="product"/> dependents. </para>
        /// </summary>
        internal Boolean ValidateSources(QuantifiedNode product)
        {
            if(null == product) throw new ArgumentNullException(Text2.Messages2.sT());

            Boolean status = true;

            // Same remove-then-respawn steps as ReleaseStats, but over the set from Shelves().Register
            // instead of Shelves().SetHandle.
            IEnumerable<StatsRecord> targets = this.session.GetClip().Shelves().Register(product);

            foreach(var target in targets)
            {
                this.session.Remove(target);

                try
                {
                    this.SpawnInstances(target.GetValue(), target.GetContainer(), 0L);
                }
                catch(ArgumentNullException)
                {
                    status = false;
                }
                catch(ArgumentException)
                {
                    status = false;
                }

            }

            return status;
        }

        /// <summary>
        /// <para> Internal use only. </para>
        /// <para> Load a map from the named resource and process resulting. </para>
        /// </summary>
        /// <param name="name"> Map resource name. </param>
        /// <returns> True when the load and products devoured successfully. </returns>
        internal Boolean ProcessRoute(String name, Int64 realm)
        {
            if(null == name) throw new ArgumentNullException(Text2.Messages2.sU());

            // A mixer must be present, since the entries are read from it.
            if(null == this.session.GetMixer()) throw new InvalidOperationException(Text2.Messages2.su());

            Dictionary<Int64, UInt32> slots = new Dictionary<Int64, UInt32>();

            // Existing TimedRecord2 entries are read once, before any map is processed.
            ICollection<TimedRecord2> maps = this.session.GetClip().Tokens().GetActiveMembers();

            // One wall-clock UTC tick value stamps every record written by this call; it does not
            // come from the injected clock.
            Int64 time = DateTime.UtcNow.Ticks;

            foreach(CacheEntry map in this.session.GetMixer().GetEntries(name))
            {
                Int64 owner = map.timestamp;

                // A map whose non-zero owner already has a cached record is skipped whole, so each
                // owner's layout is restored once. Owner 0 is never skipped.
                if(0 != owner && maps.Any((cached) => cached.GetContainer().Equals(owner)))
                {
                    continue;
                }

                foreach(CacheRecord layer in map.records)
                {
                    // A layer names a type by index and a quantity by step.
                    UInt32 layerType = layer.index;
                    Int64 layerQuantity = layer.step;

                    // An undefined layer type throws ArgumentException, which skips just that
                    // layer.
                    try
                    {
                        List<QuantifiedNode> spawns = this.SpawnInstances(layerType, layerQuantity, owner);

                        if(null != spawns)
                        {
                            foreach (QuantifiedNode spawn in spawns)
                            {
                                this.session.Notify(spawn, layer.name);

                                // Spawns join the group numbered by a positive version, if such a
                                // group exists.
                                if(0 < layer.version)
                                {
                                    NodeGroup2 operation = this.session.GetClip().Ranks().GetByHandle(layer.version);

                                    if(null != operation)
                                    {
                                        operation.Describe().Append(spawn);
                                    }
                                }

                                if(0 < realm)
                                {
                                    this.session.Stamp(spawn, realm);
                                }

                                if(this.IsTypeValid(layerType))
                                {
                                    this.ExpandLinks(new[] { spawn }, owner);
                                }
                            }
                        }

                        // Layers are counted per owner, not instances: three layers of 10 give a
                        // count of 3. A layer that threw is not counted, and owner 0 is never
                        // counted.
                        if(0 != owner)
                        {
                            if(!slots.ContainsKey(owner))
                            {
                                slots.Add(owner, 1);
                            }
                            else
                            {
                                slots[owner] += 1;
                            }
                        }

                    }
                    catch(ArgumentException)
                    {
                    }
                }

                UInt32 slot;

                // The per-owner record holds the owner, its layer count and the load time.
                if(slots.TryGetValue(owner, out slot))
                {
                    var attach = this.session.Fetch<TimedRecord2>();

                    attach.SetValue(owner);
                    attach.SetSequence(slot);
                    attach.SetBonus(time);
                }

                // Play runs after each map, except maps skipped above.
                this.session.Play();
            }

            // The name is removed from the mixer after all its entries, skipped ones included.
            this.session.GetMixer().Remove(name);

            // True only when at least one layer with a non-zero owner loaded.
            return 0 < slots.Count;
        }

        /// <summary>
        /// <para> Internal use only. </para>
        /// <para> Attach a given item to a group. </para>
        /// </summary>
        /// <param name="z"> The item. </param>
        /// <param name="y"> The group receiving the item. </param>
        internal void Attach(QuantifiedNode z, NodeGroup2 y)
        {
            if(null == z) throw new ArgumentNullException(Text2.Messages2.sV());
            if(null == y) throw new ArgumentNullException(Text2.Messages2.sv());

            // Detaching first leaves the item in this group alone among the groups Detach
            // searches.
            this.Detach(z);

            y.Describe().Append(z);
        }

        /// <summary>
        /// <para> Internal use only. </para>
        /// <para> Remove an attached item from every group holding it. </para>
        /// </summary>
        /// <param name="u"> The item. </param>
        internal void Detach(QuantifiedNode u)
        {
            if(null == u) throw new ArgumentNullException(Text2.Messages2.sV());

            var groups = this.session.GetClip().Ranks().Where((item) => item.Contains2(u));

            foreach(NodeGroup2 group in groups)
            {
                group.Describe().Remove(u);
            }
        }

        /// <summary>
        /// <para> Internal use only. </para>
        /// <para> Link each placed item to its neighbors. </para>
        /// </summary>
        internal void FlushPending()
        {
            ObjectContext people = this.session.GetClip();
            var location = people.Labels().GetAllMembers();

            foreach(MapItem positioned in location)
            {
                foreach(MapItem neighbor in positioned.GetPathNodes())
                {
                    // Links run one way: each neighbor gets the positioned item. The reverse link
                    // exists only if the neighbor lists it too.
                    neighbor.GetParent().Append(positioned);
                }
            }
        }

        /// <summary>
        /// <para> Internal use only. </para>
        /// <para> Prepare for simulation. </para>
        /// </summary>
        internal void RefreshAll()
        {
            this.RefreshNodes(this.session.GetClip().Indexes());
        }

        /// <summary>
        /// <para> Internal use only. </para>
        /// <para> Attaches each <see cref="QuantifiedNode"/> to the groups of its references. </para>
        /// </summary>
        internal void RefreshNodes(IEnumerable<QuantifiedNode> products)
        {
            if(null == products) throw new ArgumentNullException(Text2.Messages2.sW());

            ObjectContext gaia = this.session.GetClip();

            foreach(QuantifiedNode product in products)
            {
                // Items without a definition are skipped.
                if(null == product.GetNode())
                {
                    continue;
                }

                foreach(ReferenceSet reference in product.GetNode().GetAuxNodes())
                {
                    // Every group returned for the reference id receives the product.
                    var attachments = gaia.Ranks().GetGroupMembers(reference.Id, false);

                    foreach(NodeGroup2 attachment in attachments)
                    {
                        attachment.GetParent().Append(product);
                    }
                }
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// <para> Internal use only. </para>
        /// <para> Checks that a type and every type its effects lead to are defined, down to <see cref="MaxDepth"/> levels. </para>
        /// </summary>
        private Boolean IsTypeValid(UInt32 type)
        {
            Boolean status = true;

            Action<UInt32, Int64, Int32> walk = null;
            walk = (current, x, m) =>
            {
                // m starts at 1 and is raised before the test, so the root runs at 2, and a type
                // four links below it reaches 6 and throws. Roots with three levels of descendants
                // pass. The literal 5 is separate from MaxDepth, which only feeds the message.
                if((m = m + 1) > 5)
                {
                    // This is an ordinary thrown exception; it propagates to every caller in this
                    // class, and none of them catches it.
                    throw new StackOverflowException(String.Format(Text2.Messages2.aaZ(), PathPlanner.MaxDepth));
                }

                RequirementNode product = this.session.GetClip().Store.Section1().Find(current);

                if(null == product)
                {
                    // A missing definition marks the whole tree invalid, but its siblings are
                    // still walked.
                    status = false;
                    return;
                }

                IEnumerable<MappedEntry> effects = product.GetSecondaryNodes();

                foreach(MappedEntry effect in effects)
                {
                    walk(effect.GetParent().Id, effect.Multiplier, m);
                }
            };

            walk(type, 1, 1);

            return status;
        }

        /// <summary>
        /// Recursively spawns every linked child at all levels and returns only the children, not
        /// the products. There is no depth check here, so a link cycle among definitions would
        /// recurse without end.
        /// </summary>
        private List<QuantifiedNode> ExpandLinks(IEnumerable<QuantifiedNode> products, Int64 realm = 0L)
        {
            List<QuantifiedNode> clones = new List<QuantifiedNode>();

            Action<QuantifiedNode> expand = null;

            expand = (product) =>
            {
                foreach(MappedEntry effect in product.GetNode().GetSecondaryNodes())
                {
                    List<QuantifiedNode> instances = this.SpawnLinked(effect, product, realm);

                    clones.AddRange(instances);

                    foreach(QuantifiedNode instance in instances)
                    {
                        expand(instance);
                    }
                }
            };

            foreach(QuantifiedNode product in products)
            {
                expand(product);
            }

            return clones;
        }

        private List<QuantifiedNode> SpawnLinked(MappedEntry effect, QuantifiedNode product, Int64 realm = 0L)
        {
            RequirementNode action = effect.GetParent();
            Int64 quantity = effect.Multiplier;

            // Each instance gets a MetricsRecord linking it to the product, with the multiplier as
            // value. Multiplier 3 on a plain type gives 3 instances and 3 records of value 3; on a
            // ValueRange type it gives one instance and one record.
            List<QuantifiedNode> instances = this.SpawnInstances(action.Id, quantity, realm);
            {
                foreach(QuantifiedNode instance in instances)
                {
                    MetricsRecord reference = this.session.Resolve<MetricsRecord>(effect);

                    reference.SetValue(quantity);
                    reference.SetIndex(instance.Index);
                    reference.SetSlot(product.Index);
                }
            }

            return instances;
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// <para> Internal Use Only. </para>
        /// <para> Server uptime clock. </para>
        /// </summary>
        private void OnClockTick(Single deltaTime)
        {
            // deltaTime is ignored; ticks always come from the injected clock.
            this.session.SetTicks(this.clock.Invoke());
        }

        /// <summary>
        /// <para> Handle state updates. </para>
        /// <para> Internal Use Only. </para>
        /// </summary>
        private void OnFlushTick(Single deltaTime)
        {
            List<QuantifiedNode> products;

            // Nothing is sent when TakeTracked reports no items.
            if(this.session.TakeTracked(out products))
            {
                Command soundBoard = this.core.A();
                // The tracked items go out by index as a RemoveItemIdsCommand, a key this class
                // registers a handler for.
                RemoveItemIdsCommand request = new RemoveItemIdsCommand
                {
                    Ids = Enumerables.c(products, (item) => item.Index)
                };
                soundBoard.Notify(request);
            }
        }

        #endregion
    }
}
