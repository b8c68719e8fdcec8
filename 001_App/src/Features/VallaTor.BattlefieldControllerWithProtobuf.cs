/*
 * Keeps one ResultBatch for each eligible entity in the context's Frames() and opens a single
 * DialogueScreen for a chosen batch. RefreshBatches drops entities that have left Frames() and
 * adds untracked ones that pass IsEligible. It runs from OnTick, which GetSettings schedules, and
 * also on Refreshed events or TypesRemoved events that touch trackedTypes. AddBatch and
 * RemoveBatch keep batches and batchesByNode in step and send TrackedItemMarker or
 * TrackedItemFlag, which MarkerSpawner and DialogManager handle. A TrackedItemLabel event opens
 * the screen, whose button events lead to SelectPrimaryTarget, SelectTarget or a forwarded
 * Hud.EventPayload, and a StyleApplied event removes batches whose requirements are now met.
 */
using System;
using System.Collections.Generic;

namespace Features
{
    internal sealed class SelectionController : Nodes.ViewMediator<SelectionController>
    {
        /// <summary>
        /// Passed to string.Format with the screen title when OpenScreen ends with HasNoTargets
        /// false.
        /// </summary>
        private readonly string detailFormat = Text2.Messages2.gV();

        /// <summary>
        /// Used in place of detailFormat when OpenScreen ends with HasNoTargets still true.
        /// </summary>
        private readonly string emptyFormat = Text2.Messages2.gv();

        /// <summary>
        /// Interval handed to the scheduler with OnTick in GetSettings.
        /// </summary>
        private readonly float refreshInterval = 1f;

        /// <summary>
        /// Types whose removal in a TypesRemoved event forces RefreshBatches; filled once in the
        /// constructor.
        /// </summary>
        private readonly Type[] trackedTypes;

        /// <summary>
        /// One batch per tracked entity. Keys are the entities AddBatch added and RemoveBatch has
        /// not yet removed, and Dictionary.Add keeps an entity from being added twice.
        /// </summary>
        private readonly Dictionary<Nodes.EntityBase, ResultBatch> batches = new Dictionary<Nodes.EntityBase, ResultBatch>();

        /// <summary>
        /// Reverse index from each requirement node targeted by an entity's linked queries to the
        /// batches under it, read by CompleteBatchesFor. Lists emptied by RemoveBatch stay in the
        /// dictionary.
        /// </summary>
        private readonly Dictionary<Sessions.RequirementNode, List<ResultBatch>> batchesByNode = new Dictionary<Sessions.RequirementNode, List<ResultBatch>>();

        private readonly Sessions.CallbackScheduler scheduler;

        /// <summary>
        /// The single open screen, or null; OpenScreen opens nothing while one is open.
        /// </summary>
        private Views.DialogueScreen screen;

        /// <summary>
        /// These cached predicate delegates are built on first use and shared by every instance of
        /// the class.
        /// </summary>
        private static System.Func<Nodes.Unit, bool> pendingEffectFilter;

        private static System.Func<Nodes.Unit, bool> blockTargetFilter;

        private static System.Func<Nodes.Unit, bool> shortcutUnitFilter;

        private static System.Func<Sessions.RequirementNode, bool> shortcutNodeFilter;

        private static System.Func<Sessions.RequirementNode, bool> shortcutTargetFilter;

        private static System.Func<Sessions.RequirementNode, bool> shortcutSlotFilter;

        /// <summary>
        /// The scheduler given here runs OnTick between GetSettings and GetContext.
        /// </summary>
        public SelectionController(Sessions.CallbackScheduler pMap)
        {
            this.scheduler = pMap;
            this.trackedTypes = new Type[]
        {
            typeof(Nodes.EntityBase),
            typeof(AnimationData.ExtendedEntity)
        };
        }

        /// <summary>
        /// Subscribes to the five event keys that HandleMessage compares against.
        /// </summary>
        public override void Activate()
        {
            ((App.Actions.Context<SelectionController>)this).B().Attach((App.Threading.IEntity)this, new string[]
        {
            App.Actions.EventKey<Configuration.Refreshed>.BCc,
            App.Actions.EventKey<Configuration.TypesRemoved>.BCc,
            App.Actions.EventKey<Archive.StyleApplied>.BCc,
            App.Actions.EventKey<Archive.GroupAssigned>.BCc,
            App.Actions.EventKey<TrackedItemLabel>.BCc
        });
        }

        /// <summary>
        /// Dispatches on the event key, casting with as to the matching event type; events with any
        /// other key change nothing.
        /// </summary>
        public override void HandleMessage(App.Threading.IMessage pEvent)
        {
            if (App.Actions.EventKey<Configuration.TypesRemoved>.BCc == ((App.Threading.IMessage)pEvent).GetKey())
            {
                Configuration.TypesRemoved eI = pEvent as Configuration.TypesRemoved;
                // Refreshes only if some removed type is in trackedTypes according to
                // IsTrackedType; removing other types leaves the batches alone.
                bool a = global::Algorithms.Enumerables.a<Type>((IEnumerable<Type>)eI.Types, new Func<Type, bool>(this.IsTrackedType));
                if (a)
                {
                    this.RefreshBatches();
                    return;
                }
            }
            else
            {
                if (App.Actions.EventKey<Archive.StyleApplied>.BCc == ((App.Threading.IMessage)pEvent).GetKey())
                {
                    Archive.StyleApplied eX = pEvent as Archive.StyleApplied;
                    // The styled element's footprint is used as the requirement node, so the
                    // batches indexed under it in batchesByNode are checked for completion.
                    this.CompleteBatchesFor((Sessions.RequirementNode)eX.Element.GetFootprint());
                    return;
                }
                if (App.Actions.EventKey<Archive.GroupAssigned>.BCc == ((App.Threading.IMessage)pEvent).GetKey())
                {
                    Archive.GroupAssigned eT = pEvent as Archive.GroupAssigned;
                    // Only a Tag that is a ResultBatch receives the members and kind; a Tag of any
                    // other type or null is ignored.
                    ResultBatch pTaskInstance = eT.Tag as ResultBatch;
                    if (null != pTaskInstance)
                    {
                        // Notify stores these as the batch's sources and state, then calls its
                        // change listeners.
                        pTaskInstance.Notify(eT.Members, eT.Kind);
                        return;
                    }
                }
                else
                {
                    if (App.Actions.EventKey<TrackedItemLabel>.BCc == ((App.Threading.IMessage)pEvent).GetKey())
                    {
                        TrackedItemLabel p = pEvent as TrackedItemLabel;
                        // MarkerSpawner sends this on a tap with the candidate's label, and
                        // DialogManager sends it without one, in which case OpenScreen falls back
                        // to the parent's DisplayName.
                        this.OpenScreen(p.Target, p.Label);
                        return;
                    }
                    if (App.Actions.EventKey<Configuration.Refreshed>.BCc == ((App.Threading.IMessage)pEvent).GetKey())
                    {
                        this.RefreshBatches();
                    }
                }
            }
        }

        public override void GetSettings()
        {
            // Registers OnTick at refreshInterval; GetContext unschedules it.
            this.scheduler.Schedule(new Sessions.CallbackScheduler.TickHandler(this.OnTick), this.refreshInterval, 0f, 0);
            base.GetSettings();
        }

        public override void GetContext()
        {
            // A new delegate over the same target and method compares equal to the one that was
            // scheduled, so this unschedule matches it. The screen is closed as well, so it does
            // not outlive the mediator.
            this.scheduler.Unschedule(new Sessions.CallbackScheduler.TickHandler(this.OnTick));
            this.CloseScreen();
            base.GetContext();
        }

        /// <summary>
        /// Removal runs before addition. For example, with keys {A, B} and Frames() yielding {B,
        /// C}, A is removed and gets TrackedItemFlag, B is kept, and C is added only if its parent
        /// IsBlockedBy the context.
        /// </summary>
        private void RefreshBatches()
        {
            {
                // The stale keys are gathered into a List first, because RemoveBatch removes from
                // batches and a dictionary cannot change while its Keys are being enumerated.
                List<Nodes.EntityBase> list = global::Algorithms.Enumerables.i<Nodes.EntityBase>(global::Algorithms.Enumerables.H<Nodes.EntityBase>((IEnumerable<Nodes.EntityBase>)this.batches.Keys, new Func<Nodes.EntityBase, bool>(this.IsStale)));
                foreach (Nodes.EntityBase current in list)
                {
                    this.RemoveBatch(current);
                }
            }

            {
                // IsUntracked keeps AddBatch from calling Dictionary.Add with a key that is
                // already present.
                IEnumerable<Nodes.EntityBase> ns = global::Algorithms.Enumerables.H<Nodes.EntityBase>((IEnumerable<Nodes.EntityBase>)((Configuration.TrackerBase)base.GetName()).Context().Frames(), new Func<Nodes.EntityBase, bool>(this.IsUntracked));
                ns = global::Algorithms.Enumerables.H<Nodes.EntityBase>(ns, new Func<Nodes.EntityBase, bool>(this.IsEligible));
                foreach (Nodes.EntityBase nq in ns)
                {
                    this.AddBatch(nq);
                }
            }
        }

        /// <summary>
        /// A new batch starts with no units; its items are replaced later by
        /// TargetResultHandler.OnTargetsSelected.
        /// </summary>
        private void AddBatch(Nodes.EntityBase pTask)
        {
            ResultBatch t = new ResultBatch(pTask, new Nodes.Unit[0]);
            // Indexes the batch under every target of every query linked to the entity's parent. A
            // node's list is created on first use, and a batch already listed there is skipped,
            // since two queries can share a target.
            foreach (Handlers.Query tRange in (IEnumerable<Handlers.Query>)pTask.GetParent().GetLinkedNodes())
            {
                foreach (Sessions.RequirementNode tMap in (IEnumerable<Sessions.RequirementNode>)tRange.Targets())
                {
                    if (!this.batchesByNode.ContainsKey(tMap))
                    {
                        this.batchesByNode.Add(tMap, new List<ResultBatch>());
                    }
                    if (!this.batchesByNode[tMap].Contains(t))
                    {
                        this.batchesByNode[tMap].Add(t);
                    }
                }
            }
            // Dictionary.Add throws if pTask is already tracked. The TrackedItemMarker sent next
            // makes MarkerSpawner add a marker and DialogManager open a countdown dialog for this
            // entity.
            this.batches.Add(pTask, t);
            ((Logging.Dispatcher)((App.Actions.Context<SelectionController>)this).B()).A((App.Threading.IMessage)new TrackedItemMarker()
            {
                Target = pTask
            });
        }

        /// <summary>
        /// Undoes AddBatch. A null entity is ignored; any other pTask must be a key of batches,
        /// because the indexer throws KeyNotFoundException otherwise.
        /// </summary>
        private void RemoveBatch(Nodes.EntityBase pTask)
        {
            if (null == pTask)
            {
                return;
            }
            ResultBatch t = this.batches[pTask];
            // Removing the batch from every node list, and not only from the lists AddBatch chose,
            // needs no record of which nodes those were.
            foreach (KeyValuePair<Sessions.RequirementNode, List<ResultBatch>> current in this.batchesByNode)
            {
                if (current.Value.Contains(t))
                {
                    current.Value.Remove(t);
                }
            }
            // The open screen is closed if it shows this batch, so the screen never refers to a
            // batch that is no longer tracked.
            if (this.screen != null && (object)t == (object)this.screen.View())
            {
                this.CloseScreen();
            }
            // The TrackedItemFlag that follows makes MarkerSpawner remove the marker and
            // DialogManager close the dialog.
            this.batches.Remove(pTask);
            ((Logging.Dispatcher)((App.Actions.Context<SelectionController>)this).B()).A((App.Threading.IMessage)new TrackedItemFlag()
            {
                Target = pTask
            });
        }

        /// <summary>
        /// Opens the screen for a tracked entity. An untracked entity, or a request while a screen
        /// is already open, is ignored.
        /// </summary>
        private void OpenScreen(Nodes.EntityBase pTask, string pLabel)
        {
            SelectionController.BatchFilter tFilter = new SelectionController.BatchFilter();
            if (!this.batches.ContainsKey(pTask))
            {
                return;
            }
            tFilter.Batch = this.batches[pTask];
            if (this.screen == null)
            {
                SelectionController.TargetResultHandler tHandler = new SelectionController.TargetResultHandler();
                tHandler.Filter = tFilter;
                // The candidate targets are the components whose linked queries target the
                // entity's parent, either directly or through a child query.
                ICollection<Models.Component2> tComponents = ((Handlers.EntityRegistry<Models.Component2>)((Configuration.TrackerBase)base.GetName()).Store().Section12()).GetItem();
                List<Models.Component2> tTargets = global::Algorithms.Enumerables.i<Models.Component2>(global::Algorithms.Enumerables.H<Models.Component2>((IEnumerable<Models.Component2>)tComponents, new Func<Models.Component2, bool>(tFilter.Matches)));
                // HasNoTargets starts true and only OnTargetsSelected clears it. The detail format
                // is chosen only if that callback has already run when the title is built below.
                // With no matching components, no request is sent and the empty format is used.
                tHandler.HasNoTargets = true;
                if (0 < tTargets.Count)
                {
                    Logging.Command tCommand = ((App.Actions.Context<SelectionController>)this).b();
                    Commands.BatchItemRequest tRequest = new Commands.BatchItemRequest();
                    tRequest.Items = tTargets;
                    tRequest.Callback = new Action<ICollection<Nodes.Unit>>(tHandler.OnTargetsSelected);
                    tCommand.A((App.Threading.IRequest)tRequest);
                }
                // A null or empty label falls back to the parent's DisplayName.
                string tTitle = string.IsNullOrEmpty(pLabel) ? pTask.GetParent().DisplayName : pLabel;
                if (tHandler.HasNoTargets)
                {
                    this.screen = new Views.DialogueScreen(base.GetName(), string.Format(this.emptyFormat, tTitle), tFilter.Batch);
                }
                else
                {
                    this.screen = new Views.DialogueScreen(base.GetName(), string.Format(this.detailFormat, tTitle), tFilter.Batch);
                }
                // Units in the batch whose parent is EffectTable.mY are sent together in one
                // ReleaseAllRequest, with the batch as its State; if there are none, no request is
                // sent.
                IEnumerable<Nodes.Unit> tItems = tFilter.Batch.GetItems();
                if (SelectionController.pendingEffectFilter == null)
                {
                    SelectionController.pendingEffectFilter = new Func<Nodes.Unit, bool>(SelectionController.IsPendingEffect);
                }
                List<Nodes.Unit> tPending = global::Algorithms.Enumerables.i<Nodes.Unit>(global::Algorithms.Enumerables.H<Nodes.Unit>(tItems, SelectionController.pendingEffectFilter));
                if (0 < tPending.Count)
                {
                    ((App.Actions.Context<SelectionController>)this).b().A((App.Threading.IRequest)new Commands.ReleaseAllRequest()
                    {
                        Items = tPending,
                        State = tFilter.Batch
                    });
                }
                ((App.Actions.WidgetBase)this.screen).AddItemsChangedHandler(new EventHandler<Game2.PayloadEventArgs>(this.OnScreenEvent));
            }
        }

        /// <summary>
        /// Does nothing when no screen is open. Otherwise it disposes the screen and clears the
        /// field so that OpenScreen can open a new one.
        /// </summary>
        private void CloseScreen()
        {
            if (this.screen != null)
            {
                this.screen.Dispose();
                this.screen = null;
            }
        }

        /// <summary>
        /// Picks a unit from the batch, first by the IsBlockTarget test and then by the
        /// HasShortcutNode test. If no unit is found, or FindSlot finds no Slot for it, nothing
        /// happens. Otherwise the screen is closed first, and then a RewardUpdateMessage of kind Tv
        /// is sent for the slot.
        /// </summary>
        private void SelectPrimaryTarget(ResultBatch pTask)
        {
            if (pTask == null)
            {
                return;
            }

            {
                IEnumerable<Nodes.Unit> o = pTask.GetItems();
                if (SelectionController.blockTargetFilter == null)
                {
                    SelectionController.blockTargetFilter = new Func<Nodes.Unit, bool>(SelectionController.IsBlockTarget);
                }
                Nodes.Unit p = global::Algorithms.Enumerables.C<Nodes.Unit>(o, SelectionController.blockTargetFilter);
                if (null == p)
                {
                    IEnumerable<Nodes.Unit> q = pTask.GetItems();
                    if (SelectionController.shortcutUnitFilter == null)
                    {
                        SelectionController.shortcutUnitFilter = new Func<Nodes.Unit, bool>(SelectionController.HasShortcutNode);
                    }
                    p = global::Algorithms.Enumerables.C<Nodes.Unit>(q, SelectionController.shortcutUnitFilter);
                }
                if (null == p)
                {
                    return;
                }

                Models.Slot s = this.FindSlot(p);
                if (null == (Core.ModelEntity)s)
                {
                    return;
                }

                this.CloseScreen();

                ((Logging.Dispatcher)((App.Actions.Context<SelectionController>)this).B()).A((App.Threading.IMessage)new App.Scenes.RewardUpdateMessage
                {
                    Kind = Game2.ButtonAction.Tv,
                    Reward = s,
                    Arguments = new object[]
                    {
                    global::Algorithms.Enumerables.c<Handlers.LinkedNode>((System.Collections.Generic.IEnumerable<Handlers.LinkedNode>)p.GetBonus().Tags2())
                    }
                });
            }
        }

        /// <summary>
        /// The payload is either the unit itself or a Core.TextEntry. For text, the unit is looked
        /// up in the batch by comparing each unit's bonus Label with the entry's Text through
        /// SourceNameMatcher.
        /// </summary>
        private void SelectTarget(Game2.PayloadEventArgs pEventArg, ResultBatch pTask)
        {
            System.Func<Nodes.Unit, bool> t = null;
            SelectionController.SourceNameMatcher tMatcher = new SelectionController.SourceNameMatcher();
            Nodes.Unit nj = pEventArg.GetPayload() as Nodes.Unit;
            tMatcher.Source = null;
            if (null == nj)
            {
                tMatcher.Source = pEventArg.GetPayload() as Core.TextEntry;

                System.Collections.Generic.IEnumerable<Nodes.Unit> outco = pTask.GetItems();
                if (t == null)
                {
                    t = new Func<Nodes.Unit, bool>(tMatcher.MatchesSourceName);
                }
                nj = global::Algorithms.Enumerables.b<Nodes.Unit>(outco, t);
            }

            // A unit without a JW Slot ends the selection, and nothing is sent.
            Models.Slot mb = this.FindSlot(nj);
            if ((null == (Core.ModelEntity)mb))
            {
                return;
            }

            App.Threading.IEntityContext x = ((App.Actions.Context<SelectionController>)this).B();
            App.Scenes.RewardUpdateMessage fL = new App.Scenes.RewardUpdateMessage();
            fL.Kind = Game2.ButtonAction.TW;
            // The message carries the text entry when the selection came from text, and the unit
            // otherwise. It names this controller as its Result.
            fL.Arguments = new object[]
            {
                null == tMatcher.Source ? (object)nj : tMatcher.Source
            };
            fL.Reward = mb;
            fL.Result = this;

            ((Logging.Dispatcher)x).A((App.Threading.IMessage)fL);
        }

        /// <summary>
        /// Removes every batch indexed under pMap whose entity's parent now MeetsRequirements in
        /// the context. A node with no entry in batchesByNode removes nothing.
        /// </summary>
        private void CompleteBatchesFor(Sessions.RequirementNode pMap)
        {
            List<ResultBatch> tList = null;
            {
                if (this.batchesByNode.ContainsKey(pMap))
                {
                    foreach (ResultBatch current in this.batchesByNode[pMap])
                    {
                        // Skips a batch that is already collected, so a duplicate in the list
                        // cannot lead to a second RemoveBatch.
                        if (tList != null && tList.Contains(current))
                        {
                            continue;
                        }

                        if (!current.GetUnit().GetParent().MeetsRequirements(((Configuration.TrackerBase)base.GetName()).Context()))
                        {
                            continue;
                        }
                        if (tList == null)
                        {
                            tList = new List<ResultBatch>();
                        }
                        tList.Add(current);
                    }
                }
            }

            // Removal waits until the loop has ended, because RemoveBatch removes from
            // batchesByNode[pMap] itself, and changing a List inside its foreach throws
            // InvalidOperationException.
            if (tList != null)
            {
                foreach (ResultBatch current in tList)
                {
                    this.RemoveBatch(current.GetUnit());
                }
            }
        }

        /// <summary>
        /// Routes screen button events by source. Tu closes the screen, and TU and TW act on the
        /// batch the screen shows. Every other source is forwarded as a Hud.EventPayload with its
        /// label and payload.
        /// </summary>
        private void OnScreenEvent(object sender, Game2.PayloadEventArgs pEventArg)
        {
            Game2.ButtonAction ar = pEventArg.GetSource();
            switch (ar)
            {
                case Game2.ButtonAction.Tu:
                    this.CloseScreen();
                    return;
                case Game2.ButtonAction.TU:
                    this.SelectPrimaryTarget(this.screen.View());
                    return;
                case Game2.ButtonAction.TW:
                    this.SelectTarget(pEventArg, this.screen.View());
                    return;
                default:
                    ((Logging.Dispatcher)((App.Actions.Context<SelectionController>)this).B()).A((App.Threading.IMessage)new Hud.EventPayload
                    {
                        Category = pEventArg.GetSource(),
                        Name = pEventArg.GetLabel(),
                        Parameters = new object[]
                    {
                        pEventArg.GetPayload()
                    }
                    });
                    return;
            }
        }

        /// <summary>
        /// The elapsed time is ignored; each tick simply re-runs RefreshBatches.
        /// </summary>
        private void OnTick(float pDuringTime)
        {
            this.RefreshBatches();
        }

        /// <summary>
        /// Returns the bonus child chosen by IsShortcutSlot, cast to Models.Slot. The result is
        /// null for a null unit, and also when that child is not a Slot, because as yields null
        /// then.
        /// </summary>
        private Models.Slot FindSlot(Nodes.Unit pMsg)
        {
            if (null == pMsg)
            {
                return null;
            }
            ICollection<Sessions.RequirementNode> s = pMsg.GetBonus().Children();
            if (SelectionController.shortcutSlotFilter == null)
            {
                SelectionController.shortcutSlotFilter = new Func<Sessions.RequirementNode, bool>(SelectionController.IsShortcutSlot);
            }
            Models.Slot p = global::Algorithms.Enumerables.C<Sessions.RequirementNode>((IEnumerable<Sessions.RequirementNode>)s, SelectionController.shortcutSlotFilter) as Models.Slot;
            if (null == (Core.ModelEntity)p)
            {
                return null;
            }
            return p;
        }

        /// <summary>
        /// Membership test against the two types set in the constructor.
        /// </summary>
        private bool IsTrackedType(Type pType)
        {
            return global::Algorithms.Enumerables.A<Type>((IEnumerable<Type>)this.trackedTypes, pType);
        }

        /// <summary>
        /// An entity is stale once the context's Frames() no longer contains it; Frames() is read
        /// again on each call.
        /// </summary>
        private bool IsStale(Nodes.EntityBase pTask)
        {
            return !global::Algorithms.Enumerables.A<Nodes.EntityBase>((System.Collections.Generic.IEnumerable<Nodes.EntityBase>)((Configuration.TrackerBase)base.GetName()).Context().Frames(), pTask);
        }

        /// <summary>
        /// True when no batch key equals the entity under UnitMatcher's MessageBase comparison.
        /// </summary>
        private bool IsUntracked(Nodes.EntityBase pTask)
        {
            SelectionController.UnitMatcher p = new SelectionController.UnitMatcher();
            p.Unit = pTask;
            return !global::Algorithms.Enumerables.a<Nodes.EntityBase>((IEnumerable<Nodes.EntityBase>)this.batches.Keys, new Func<Nodes.EntityBase, bool>(p.Matches));
        }

        /// <summary>
        /// An entity qualifies for a batch when its parent IsBlockedBy the current context.
        /// </summary>
        private bool IsEligible(Nodes.EntityBase pTask)
        {
            return pTask.GetParent().IsBlockedBy(((Configuration.TrackerBase)base.GetName()).Context());
        }

        /// <summary>
        /// Marks units whose parent is EffectTable.mY; OpenScreen sends these in a
        /// ReleaseAllRequest.
        /// </summary>
        private static bool IsPendingEffect(Nodes.Unit pMsg)
        {
            return Archive.EffectTable.mY == pMsg.GetParent();
        }

        /// <summary>
        /// Requires a bonus owned by a Handlers.Block and a bonus child of category JW. Any other
        /// owner gives false without the children being looked at.
        /// </summary>
        private static bool IsBlockTarget(Nodes.Unit pMsg)
        {
            if (null != (Core.ModelEntity)(pMsg.GetBonus().GetOwner() as Handlers.Block))
            {
                ICollection<Sessions.RequirementNode> s = pMsg.GetBonus().Children();
                if (SelectionController.shortcutNodeFilter == null)
                {
                    SelectionController.shortcutNodeFilter = new Func<Sessions.RequirementNode, bool>(SelectionController.IsShortcutNode);
                }
                return global::Algorithms.Enumerables.a<Sessions.RequirementNode>((System.Collections.Generic.IEnumerable<Sessions.RequirementNode>)s, SelectionController.shortcutNodeFilter);
            }
            return false;
        }

        private static bool HasShortcutNode(Nodes.Unit pMsg)
        {
            ICollection<Sessions.RequirementNode> s = pMsg.GetBonus().Children();
            if (SelectionController.shortcutTargetFilter == null)
            {
                SelectionController.shortcutTargetFilter = new Func<Sessions.RequirementNode, bool>(SelectionController.IsShortcutTarget);
            }
            return global::Algorithms.Enumerables.a<Sessions.RequirementNode>((System.Collections.Generic.IEnumerable<Sessions.RequirementNode>)s, SelectionController.shortcutTargetFilter);
        }

        /// <summary>
        /// IsShortcutNode, IsShortcutTarget and IsShortcutSlot apply the same JW category test;
        /// they differ only in which cached delegate wraps them.
        /// </summary>
        private static bool IsShortcutNode(Sessions.RequirementNode pMapTable)
        {
            return global::Core.ShortcutKey.JW == ((Core.ModelEntity)pMapTable).Category;
        }

        private static bool IsShortcutTarget(Sessions.RequirementNode pMapTable)
        {
            return global::Core.ShortcutKey.JW == ((Core.ModelEntity)pMapTable).Category;
        }

        private static bool IsShortcutSlot(Sessions.RequirementNode pMapTable)
        {
            return global::Core.ShortcutKey.JW == ((Core.ModelEntity)pMapTable).Category;
        }

        /// <summary>
        /// Holds the entity for IsUntracked. Both sides of the comparison are cast to
        /// Sessions.MessageBase, so any == defined for that type is the one that applies.
        /// </summary>
        private sealed class UnitMatcher
        {
            public Nodes.EntityBase Unit;

            public UnitMatcher()
            {
            }

            public bool Matches(Nodes.EntityBase pTask)
            {
                return (Sessions.MessageBase)pTask == (Sessions.MessageBase)this.Unit;
            }
        }

        /// <summary>
        /// Selects components whose linked queries target the batch entity's parent, either
        /// directly or through one level of child queries.
        /// </summary>
        private sealed class BatchFilter
        {
            public ResultBatch Batch;

            public BatchFilter()
            {
            }

            public bool Matches(Models.Component2 pComponent)
            {
                return global::Algorithms.Enumerables.a<Handlers.Query>((IEnumerable<Handlers.Query>)((Sessions.RequirementNode)pComponent).GetLinkedNodes(), new Func<Handlers.Query, bool>(this.MatchesQuery));
            }

            public bool MatchesQuery(Handlers.Query pQuery)
            {
                return pQuery.Targets().Contains((Sessions.RequirementNode)this.Batch.GetUnit().GetParent()) || global::Algorithms.Enumerables.a<Handlers.Query>((IEnumerable<Handlers.Query>)pQuery.Children(), new Func<Handlers.Query, bool>(this.TargetsUnit));
            }

            public bool TargetsUnit(Handlers.Query pQuery)
            {
                return pQuery.Targets().Contains((Sessions.RequirementNode)this.Batch.GetUnit().GetParent());
            }
        }

        /// <summary>
        /// Callback target for the BatchItemRequest sent by OpenScreen. It stores the returned
        /// units in the batch and recomputes HasNoTargets from the units it keeps.
        /// </summary>
        private sealed class TargetResultHandler
        {
            public SelectionController.BatchFilter Filter;

            public bool HasNoTargets;

            private static Func<Nodes.Unit, bool> keptUnitFilter;

            public TargetResultHandler()
            {
            }

            public void OnTargetsSelected(ICollection<Nodes.Unit> pUnits)
            {
                if (TargetResultHandler.keptUnitFilter == null)
                {
                    TargetResultHandler.keptUnitFilter = new Func<Nodes.Unit, bool>(TargetResultHandler.IsNotSkipped);
                }
                // Units whose parent is EffectTable.mv are dropped before the batch items are
                // replaced.
                IEnumerable<Nodes.Unit> p = global::Algorithms.Enumerables.H<Nodes.Unit>((IEnumerable<Nodes.Unit>)pUnits, TargetResultHandler.keptUnitFilter);
                this.Filter.Batch.UpdateItems(p);
                this.HasNoTargets = !global::Algorithms.Enumerables.A<Nodes.Unit>(p);
            }

            private static bool IsNotSkipped(Nodes.Unit pUnit)
            {
                return !(Archive.EffectTable.mv == pUnit.GetParent());
            }
        }

        private sealed class SourceNameMatcher
        {
            public Core.TextEntry Source;

            public SourceNameMatcher()
            {
            }

            /// <summary>
            /// string.Compare returns 0 for equal strings, including when both are null; the
            /// comparison is culture-sensitive and case-sensitive.
            /// </summary>
            public bool MatchesSourceName(Nodes.Unit pUnit)
            {
                return 0 == string.Compare(pUnit.GetBonus().Label, this.Source.Text);
            }
        }
    }
}
