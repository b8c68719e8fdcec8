/*
 * Defines an abstract rule-tree node bound to a ViewController, with nested guards that filter
 * messages and actions that change which entities the controller holds. RebalancePopulationAction
 * works out a target entity count from two tracked values and the system performance tier. When
 * the controller holds more entries than the target, it removes idle ones. When it holds fewer, it
 * issues batch dispatch requests, and the callbacks of those requests add entities. The
 * controller's ViewIndex is state shared by these rules: each request issued raises it by one,
 * each entity added by a callback or by RemoveAllAction lowers it by one, and the shrink path sets
 * it to zero. HasPendingCountCondition and BalanceStepState.Balance both read it. As in the other
 * node base, each rule wraps a state object and passes that object's method as a delegate to its
 * base class.
 */
namespace Game2
{
    public abstract class TargetNodeBase
    {
        /// <summary>
        /// The controller every nested rule reads and changes, reached through GetSubject whenever
        /// a rule runs.
        /// </summary>
        private App.Views.ViewController subject;

        /// <summary>
        /// Builds the tree of nested guards and actions for this node.
        /// </summary>
        public abstract App.Threading.RuleNode<object> BuildChildren();

        public App.Views.ViewController GetSubject()
        {
            return this.subject;
        }

        public void SetSubject(App.Views.ViewController o)
        {
            this.subject = o;
        }

        protected TargetNodeBase()
        {
        }

        public sealed class ContainsTypeCondition : Behaviors.ObjectGuard
        {
            /// <summary>
            /// Needs no owner, so a static method is passed directly as the guard delegate.
            /// </summary>
            public ContainsTypeCondition(global::App.Threading.RuleNode<object> child) : base(Evaluate, child) { }
            private static bool Evaluate(object o)
            {
                // Expects a Configuration.TypesAdded component and passes when its Types include
                // Nodes.StatisticsRecord.
                Configuration.TypesAdded added = ((o as TutorialSteps.ComponentMessage).component as Configuration.TypesAdded);

                return added.Types.Contains(typeof(Nodes.StatisticsRecord));
            }
        }

        public sealed class SameTargetCondition : Behaviors.ObjectGuard
        {
            public SameTargetCondition(TargetNodeBase owner, global::App.Threading.RuleNode<object> child) : base(new SameTargetState { Owner = owner }.Evaluate, child) { }
            private sealed class SameTargetState
            {
                public TargetNodeBase Owner;

                public bool Evaluate(object o)
                {
                    // Casting the subject to object makes this a reference comparison with the
                    // batch's Context.
                    return (object)this.Owner.GetSubject() == ((o as TutorialSteps.ComponentMessage).component as Archive.BatchMessage).Context;
                }
            }
        }

        public sealed class HasPendingCountCondition : Behaviors.ObjectGuard
        {
            public HasPendingCountCondition(TargetNodeBase owner, global::App.Threading.RuleNode<object> child) : base(new HasPendingCountState { Owner = owner }.Evaluate, child) { }
            private sealed class HasPendingCountState
            {
                public TargetNodeBase Owner;

                public bool Evaluate(object o)
                {
                    // True while ViewIndex is positive, that is, while more dispatch requests have
                    // been counted than entities added back.
                    return 0 < this.Owner.GetSubject().ViewIndex;
                }
            }
        }

        public sealed class RandomizeValueAction : Behaviors.ObjectActionRule
        {
            public RandomizeValueAction(TargetNodeBase owner, float min, float max) : base(new RandomizeValueState { Owner = owner, Min = min, Max = max }.Execute) { }
            private sealed class RandomizeValueState
            {
                public TargetNodeBase Owner;
                public float Min;
                public float Max;

                public void Execute(object o)
                {
                    // Random.value lies in [0,1], so the duration falls between Min and Max; for
                    // example, Min 2, Max 4 and value 0.25 give 2.5.
                    this.Owner.GetSubject().SetTimerDuration(UnityEngine.Mathf.Lerp(this.Min, this.Max, UnityEngine.Random.value));
                }
            }
        }

        public sealed class PickRandomEntryAction : Behaviors.ObjectActionRule
        {
            public PickRandomEntryAction(TargetNodeBase owner) : base(new PickRandomEntryState { Owner = owner }.Execute) { }
            private sealed class PickRandomEntryState
            {
                public TargetNodeBase Owner;

                public void Execute(object o)
                {
                    // The predicate holds the subject's entry dictionary so that its Evaluate
                    // method can look up each key's command.
                    ActiveKeyPredicate predicate = new ActiveKeyPredicate();

                    predicate.Owner = this;
                    predicate.Entries = this.Owner.GetSubject().GetName();

                    // Candidates are the keys that ActiveKeyPredicate.Evaluate accepts, namely
                    // keys currently mapped to a null MoveCommand.
                    System.Collections.Generic.List<Nodes.ProducerEffect> candidates = Algorithms.Enumerables.i(Algorithms.Enumerables.H(predicate.Entries.Keys, predicate.Evaluate));

                    // When no key qualifies, nothing is activated.
                    if (0 < candidates.Count)
                    {
                        // The upper bound of the integer Random.Range is exclusive, so the index
                        // always lies within the list.
                        Nodes.ProducerEffect picked = candidates[UnityEngine.Random.Range(0, candidates.Count)];

                        this.Owner.GetSubject().ActivateEntity(picked);
                    }
                }

                private sealed class ActiveKeyPredicate
                {
                    public PickRandomEntryState Owner;
                    public System.Collections.Generic.Dictionary<Nodes.ProducerEffect, MoveCommand> Entries;

                    public bool Evaluate(Nodes.ProducerEffect o)
                    {
                        // The keys come from this same dictionary, so the indexer always finds
                        // them.
                        return null == this.Entries[o];
                    }
                }
            }
        }

        public sealed class RebalancePopulationAction : Behaviors.ObjectActionRule
        {
            public RebalancePopulationAction(TargetNodeBase owner) : base(new RebalancePopulationState { Owner = owner }.Execute) { }
            private sealed class RebalancePopulationState
            {
                public TargetNodeBase Owner;

                public void Execute(object o)
                {
                    long[] thresholds;
                    int[] counts;
                    int[] fillLimits;
                    float[] fillFactors;

                    RebalanceContext context = new RebalanceContext();

                    context.Owner = this;

                    // Picks a pair of parallel tables by performance tier: tier 0 or below uses 9
                    // entries, tier 1 uses 16, and higher tiers use 16 with larger counts. Each
                    // thresholds array is in ascending order and matches its counts array in
                    // length.
                    if (0 >= (int)Life.Unity.Application.UnityConfig.SystemPerformance)
                    {
                        thresholds = new long[]
                            {
                                2L,
                                3L,
                                5L,
                                6L,
                                10L,
                                13L,
                                16L,
                                20L,
                                30L
                            };
                        counts = new int[]
                            {
                                2,
                                3,
                                4,
                                5,
                                6,
                                7,
                                8,
                                9,
                                10
                            };
                    }
                    else if (1 >= (int)Life.Unity.Application.UnityConfig.SystemPerformance)
                    {
                        thresholds = new long[]
                            {
                                2L,
                                3L,
                                5L,
                                6L,
                                7L,
                                12L,
                                13L,
                                15L,
                                16L,
                                18L,
                                20L,
                                23L,
                                25L,
                                27L,
                                29L,
                                30L
                            };
                        counts = new int[]
                            {
                                3,
                                4,
                                6,
                                7,
                                8,
                                10,
                                11,
                                12,
                                13,
                                14,
                                15,
                                16,
                                17,
                                18,
                                19,
                                20
                            };
                    }
                    else
                    {
                        thresholds = new long[]
                            {
                                2L,
                                3L,
                                5L,
                                7L,
                                10L,
                                12L,
                                13L,
                                15L,
                                16L,
                                18L,
                                20L,
                                23L,
                                25L,
                                27L,
                                29L,
                                30L
                            };
                        counts = new int[]
                            {
                                5,
                                6,
                                7,
                                8,
                                9,
                                10,
                                11,
                                12,
                                13,
                                14,
                                15,
                                16,
                                17,
                                18,
                                19,
                                20
                            };
                    }

                    // fillLimits and fillFactors are parallel four-entry tables; a secondary value
                    // at or below a limit selects the factor at the same position.
                    fillLimits = new int[]
                        {
                            60,
                            80,
                            90,
                            100
                        };
                    fillFactors = new float[]
                        {
                            0.25f,
                            0.5f,
                            0.75f,
                            1.0f
                        };

                    System.Collections.Generic.ICollection<Handlers.ValueRange> primaryRanges = ((Configuration.TrackerBase)((Nodes.ViewMediator<App.Views.ViewController>)this.Owner.GetSubject()).GetName()).Store().Section2().GetItem();
                    // The range chosen with IsPrimaryRange is passed to SetHandle to read the
                    // primary value that selects the base count.
                    Handlers.ValueRange primaryRange = Algorithms.Enumerables.C(primaryRanges, IsPrimaryRange);
                    long primaryValue = ((Configuration.TrackerBase)((Nodes.ViewMediator<App.Views.ViewController>)this.Owner.GetSubject()).GetName()).Context().Pages().SetHandle(primaryRange);

                    System.Collections.Generic.ICollection<Handlers.ValueRange> secondaryRanges = ((Configuration.TrackerBase)((Nodes.ViewMediator<App.Views.ViewController>)this.Owner.GetSubject()).GetName()).Store().Section2().GetItem();
                    // The secondary value, read the same way through IsSecondaryRange, selects the
                    // fill factor.
                    Handlers.ValueRange secondaryRange = Algorithms.Enumerables.C(secondaryRanges, IsSecondaryRange);
                    long secondaryValue = ((Configuration.TrackerBase)((Nodes.ViewMediator<App.Views.ViewController>)this.Owner.GetSubject()).GetName()).Context().Pages().SetHandle(secondaryRange);

                    // Starts with the last factor, 1.0, which stays in force when the secondary
                    // value exceeds every limit, for example 120.
                    float factor = fillFactors[fillFactors.Length - 1];

                    // Takes the first limit that is not below the value; for example, 85 fails 60
                    // and 80 and meets 90, so the factor is 0.75.
                    for (int index = 0; index < fillLimits.Length; index++)
                    {
                        if (secondaryValue <= fillLimits[index])
                        {
                            factor = fillFactors[index];
                            break;
                        }
                    }

                    int baseCount = 0;

                    // Scans from the highest threshold down and takes the count of the largest
                    // threshold not above the primary value; at tier 0, a value of 12 passes 30,
                    // 20, 16 and 13 and stops at 10, giving 6. Values below 2 leave baseCount at
                    // 0.
                    for (int index = counts.Length - 1; 0 <= index; index--)
                    {
                        if (primaryValue >= thresholds[index])
                        {
                            baseCount = counts[index];
                            break;
                        }
                    }

                    // Rounds up, so a base count of 6 with factor 0.75 gives ceil(4.5) = 5
                    // entities.
                    uint targetCount = ((uint) UnityEngine.Mathf.CeilToInt(baseCount * factor));

                    // This GetName call on the controller returns its entry dictionary, while the
                    // ViewMediator cast above reaches a different GetName that yields the tracker.
                    context.Entries = this.Owner.GetSubject().GetName();

                    if (context.Entries.Count != targetCount)
                    {
                        // A positive difference means entities are missing and a negative one
                        // means there are too many; for example, a target of 5 with 8 entries
                        // gives -3.
                        int difference = (int) targetCount - context.Entries.Count;

                        if (-1 == System.Math.Sign(difference))
                        {
                            // Idle entries are those RebalanceContext.IsEmpty accepts, namely
                            // entries whose MoveCommand is null.
                            System.Collections.Generic.List<Nodes.ProducerEffect> idle = Algorithms.Enumerables.i(Algorithms.Enumerables.H(context.Entries.Keys, context.IsEmpty));

                            // Setting ViewIndex to zero makes any Balance callback still
                            // outstanding return without adding an entity.
                            this.Owner.GetSubject().ViewIndex = 0;

                            int limit, index;

                            // Removes no more than the number of idle entries; for example, with a
                            // difference of -3 and 2 idle entries, only 2 are removed.
                            for (limit = UnityEngine.Mathf.Min(UnityEngine.Mathf.Abs(difference), idle.Count),
                                 index = 0; index < limit; index++)
                            {
                                Nodes.ProducerEffect entity = idle[index];

                                // Each removal is followed by a SignalMessage for the removed
                                // entity.
                                this.Owner.GetSubject().RemoveEntity(entity);
                                ((Logging.Dispatcher)((App.Actions.Context<App.Views.ViewController>)this.Owner.GetSubject()).B()).A(new App.Views.SignalMessage(entity));
                            }

                            // The shrink path ends here and issues no dispatch requests.
                            return;
                        }

                        RandomSeedHolder seed = new RandomSeedHolder();
                        System.Collections.Generic.ICollection<Models.LinkBinding> links = ((Configuration.TrackerBase)((Nodes.ViewMediator<App.Views.ViewController>)this.Owner.GetSubject()).GetName()).Store().Section21().GetItem();
                        // Only link bindings that MatchesMarker accepts are offered in the
                        // requests; with none, nothing is requested.
                        System.Collections.Generic.List<Models.LinkBinding> candidates = Algorithms.Enumerables.i(Algorithms.Enumerables.H(links, context.MatchesMarker));

                        if (0 == candidates.Count)
                        {
                            return;
                        }

                        // Requests that are still outstanding count toward the growth; for
                        // example, a target of 5 with 2 entries and ViewIndex 1 leaves 3 - 1 = 2
                        // new requests.
                        difference -= this.Owner.GetSubject().ViewIndex;

                        // One seed is shared by every callback in this round, and each callback
                        // offsets it by Step when picking an entity.
                        seed.Value = new System.Random().Next();

                        // Every request shares one delegate bound to the single BalanceStepState,
                        // so Balance reads Step as it is when the callback runs, not a copy taken
                        // per request.
                        System.Action<System.Collections.Generic.ICollection<Nodes.ProducerEffect>> callback = null;
                        BalanceStepState step = new BalanceStepState();

                        step.Seed = seed;
                        step.Context = context;
                        step.Owner = this;
                        step.Step = 0;

                        while (step.Step < difference)
                        {
                            // Each request issued raises ViewIndex by one, and Balance lowers it
                            // again when it adds an entity.
                            this.Owner.GetSubject().ViewIndex++;

                            Logging.Command command = ((App.Actions.Context<App.Views.ViewController>)this.Owner.GetSubject()).b();
                            Commands.BatchDispatchRequest request = new Commands.BatchDispatchRequest();

                            request.Items = candidates;
                            request.State = this.Owner.GetSubject();

                            if (null == callback)
                            {
                                callback = step.Balance;
                            }

                            request.Callback = callback;
                            command.A(request);

                            step.Step++;
                        }
                    }
                }

                private static bool IsPrimaryRange(Handlers.ValueRange o)
                {
                    // A range counts as primary when its display name equals the string returned
                    // by Text2.Messages2.aDJ().
                    return ((Sessions.RequirementNode)o).DisplayName == Text2.Messages2.aDJ();
                }

                private static bool IsSecondaryRange(Handlers.ValueRange o)
                {
                    // A range counts as secondary when its display name equals the string returned
                    // by Text2.Messages2.ui().
                    return ((Sessions.RequirementNode)o).DisplayName == Text2.Messages2.ui();
                }

                private sealed class RebalanceContext
                {
                    public RebalancePopulationState Owner;
                    public System.Collections.Generic.Dictionary<Nodes.ProducerEffect, MoveCommand> Entries;

                    public bool IsEmpty(Nodes.ProducerEffect o)
                    {
                        // Shared by the shrink path; the keys come from Entries itself, so the
                        // lookup always finds them.
                        return null == this.Entries[o];
                    }

                    public bool MatchesMarker(Models.LinkBinding o)
                    {
                        // Accepts a binding only when it meets requirements against the tracker
                        // context with no shortcut keys, and its Category equals ShortcutKey.jf.
                        return o.MeetsRequirements(((Configuration.TrackerBase)((Nodes.ViewMediator<App.Views.ViewController>)this.Owner.Owner.GetSubject()).GetName()).Context(), new Core.ShortcutKey[0]) && Core.ShortcutKey.jf == ((Core.ModelEntity)o).Category;
                    }
                }

                private sealed class RandomSeedHolder
                {
                    public int Value;
                }

                private sealed class BalanceStepState
                {
                    public RandomSeedHolder Seed;
                    public RebalanceContext Context;
                    public RebalancePopulationState Owner;
                    public int Step;

                    public void Balance(System.Collections.Generic.ICollection<Nodes.ProducerEffect> o)
                    {
                        // A ViewIndex of zero means the shrink path has reset the count, or
                        // nothing is outstanding, so the result is ignored.
                        if (0 == this.Owner.Owner.GetSubject().ViewIndex)
                        {
                            return;
                        }

                        if (0 == o.Count)
                        {
                            return;
                        }

                        // Keeps only entries whose kind is still below its limit; if none qualify,
                        // nothing is added.
                        Nodes.ProducerEffect[] removable = Algorithms.Enumerables.I(Algorithms.Enumerables.H(o, this.IsRemovable));

                        if (0 == removable.Length)
                        {
                            return;
                        }

                        // Entries whose kind the controller does not yet hold replace the
                        // removable set whenever there are any.
                        Nodes.ProducerEffect[] unused = Algorithms.Enumerables.I(Algorithms.Enumerables.H(removable, this.IsUnused));

                        if (0 < Algorithms.Enumerables.B(unused))
                        {
                            removable = unused;
                        }

                        // For example, a seed of 10, a Step of 2 and 4 entries pick index 12 % 4 =
                        // 0.
                        Nodes.ProducerEffect picked = removable[(this.Seed.Value + this.Step) % removable.Length];

                        // Lowers the count of outstanding requests, adds the entity, then posts a
                        // NamedMessage with an empty name for it.
                        this.Owner.Owner.GetSubject().ViewIndex--;
                        this.Owner.Owner.GetSubject().AddEntity(picked);
                        ((Logging.Dispatcher)((App.Actions.Context<App.Views.ViewController>)this.Owner.Owner.GetSubject()).B()).A(new App.Views.NamedMessage(picked, string.Empty));
                    }

                    public bool IsRemovable(Nodes.ProducerEffect o)
                    {
                        // A Limit2 of 0 places no bound on the kind; otherwise Limit2 must be
                        // greater than the controller's FindEntityIndex result for that kind.
                        return o.GetKind().Limit2 == 0 || o.GetKind().Limit2 > this.Owner.Owner.GetSubject().FindEntityIndex(o.GetKind());
                    }

                    public bool IsUnused(Nodes.ProducerEffect o)
                    {
                        // Accepted when FindEntityIndex returns 0 for the entry's kind.
                        return 0 == this.Owner.Owner.GetSubject().FindEntityIndex(o.GetKind());
                    }
                }
            }
        }

        public sealed class RemoveAllAction : Behaviors.ObjectActionRule
        {
            public RemoveAllAction(TargetNodeBase owner) : base(new RemoveAllState { Owner = owner }.Execute) { }
            private sealed class RemoveAllState
            {
                public TargetNodeBase Owner;

                public void Execute(object o)
                {
                    // Expects an Archive.BatchMessage component; each of its items is added to the
                    // controller.
                    Archive.BatchMessage batch = ((o as TutorialSteps.ComponentMessage).component as Archive.BatchMessage);

                    foreach (Nodes.ProducerEffect item in batch.Items)
                    {
                        // Each added item lowers ViewIndex by one, matching the increment made
                        // when its request was issued.
                        this.Owner.GetSubject().ViewIndex--;
                        this.Owner.GetSubject().AddEntity(item);
                    }
                }
            }
        }

        public sealed class SendToAllAction : Behaviors.ObjectActionRule
        {
            public SendToAllAction(TargetNodeBase owner, string name) : base(new SendToAllState { Owner = owner, Name = name }.Execute) { }
            private sealed class SendToAllState
            {
                public TargetNodeBase Owner;
                public string Name;

                public void Execute(object o)
                {
                    // Posts one NamedMessage per batch item, each carrying the name fixed at
                    // construction.
                    Archive.BatchMessage batch = ((o as TutorialSteps.ComponentMessage).component as Archive.BatchMessage);

                    foreach (Nodes.ProducerEffect item in batch.Items)
                    {
                        ((Logging.Dispatcher)((App.Actions.Context<App.Views.ViewController>)this.Owner.GetSubject()).B()).A(new App.Views.NamedMessage(item, this.Name));
                    }
                }
            }
        }
    }
}
