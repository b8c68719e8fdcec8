/*
 * Supplies the guards and actions for level-up rule trees, built the same way as
 * ActionBinderBase's: a helper object or a static method provides the predicate or action, and the
 * binder is kept as Owner. Guards read ChildAttached or ItemReceived components out of a
 * ComponentMessage. Actions call the LevelUpRewardController returned by Target() at the moment
 * they run, so SetTarget must have been called before then.
 */
using System;
using Algorithms;
using App.Scenes;
using App.Threading;
using Behaviors;
using Configuration;
using Core;
using Handlers;
using Sessions;
using TutorialSteps;

namespace Features {
	/// <summary>
	/// Holds the single controller that every nested action acts on; subclasses only supply the
	/// tree.
	/// </summary>
	public abstract class ActorBinderBase {
		private LevelUpRewardController target;

		[System.Runtime.CompilerServices.SpecialName]
		public abstract RuleNode<object> Behaviors();

		[System.Runtime.CompilerServices.SpecialName]
		public LevelUpRewardController Target() {
			return target;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetTarget(LevelUpRewardController value) {
			target = value;
		}

        internal sealed class HasValidPathFilter : ObjectGuard {
            public HasValidPathFilter(RuleNode<object> child) : base(Matches, child) { }
            private static Func<object, bool> cachedMatch;

            /// <summary>
            /// Passes when Enumerables.A accepts the parent's linked nodes scoped by FilterByScope
            /// to the child's parent. The child must be a Sessions.MessageBase for that cast.
            /// </summary>
            private static bool Matches(object value) {
                ChildAttached attached = (value as ComponentMessage).component as ChildAttached;
                // GetLinkedNodes() is checked for null before it is scoped, so FilterByScope is never given a
                // null from that side.
                return (object)attached.Parent.GetLinkedNodes() != null && Enumerables.A<MappedEntry>(ScopeExtensions.FilterByScope(attached.Parent.GetLinkedNodes(), ((Sessions.MessageBase)attached.Child).GetParent()));
            }
        }

        internal sealed class IsActiveKindFilter : ObjectGuard {
            public IsActiveKindFilter(RuleNode<object> child) : base(Matches, child) { }
            private static Func<object, bool> cachedMatch;

            private static bool Matches(object value) {
                ChildAttached attached = (value as ComponentMessage).component as ChildAttached;
                // The null check on the child comes first, so a missing child fails the guard
                // before its container's ModelEntity category is compared with ShortcutKey.Jr.
                return null != (Sessions.MessageBase)attached.Child && ((ModelEntity)attached.Child.GetContainer()).Category == ShortcutKey.Jr;
            }
        }

        internal sealed class NameEqualsBehavior : ObjectGuard {
            public NameEqualsBehavior(string name, RuleNode<object> child) : base(new NameEqualsFilter { Name = name }.Matches, child) { }
            private sealed class NameEqualsFilter {
                public string Name;

                public NameEqualsFilter() {
                }

                public bool Matches(object value) {
                    ChildAttached attached = (value as ComponentMessage).component as ChildAttached;
                    // Static string.Equals is ordinal and treats two nulls as equal; it compares
                    // against the DisplayName of the child's container viewed as a
                    // RequirementNode.
                    return string.Equals(Name, ((RequirementNode)attached.Child.GetContainer()).DisplayName);
                }
            }
        }

        internal sealed class OwnerCheckBehavior : ObjectGuard {
            public OwnerCheckBehavior(ActorBinderBase owner, RuleNode<object> child) : base(new OwnerCheckFilter { Owner = owner }.Matches, child) { }
            private sealed class OwnerCheckFilter {
                public ActorBinderBase Owner;

                public OwnerCheckFilter() {
                }

                public bool Matches(object value) {
                    ItemReceived received = (value as ComponentMessage).component as ItemReceived;
                    // Reference comparison through object: passes only when Tag is this binder's
                    // target instance.
                    return (object)Owner.Target() == received.Tag;
                }
            }
        }

        internal sealed class SetUnitLabelAction : ObjectActionRule {
            public SetUnitLabelAction(ActorBinderBase owner, string label) : base(new SetUnitLabelHandler { Owner = owner, Label = label }.Run) { }
            private sealed class SetUnitLabelHandler {
                public ActorBinderBase Owner;
                public string Label;

                public SetUnitLabelHandler() {
                }

                public void Run(object value) {
                    ChildAttached attached = (value as ComponentMessage).component as ChildAttached;
                    // Queues a level-up for the attached child and its parent with the fixed
                    // label; SimpleBehaviorSet passes us or uT.
                    Owner.Target().EnqueueLevelUp(attached.Child, attached.Parent, Label);
                }
            }
        }

        internal sealed class StopAction : ObjectActionRule {
            public StopAction(ActorBinderBase owner) : base(new StopHandler { Owner = owner }.Run) { }
            private sealed class StopHandler {
                public ActorBinderBase Owner;

                public StopHandler() {
                }

                public void Run(object value) {
                    Owner.Target().GetName();
                }
            }
        }

        internal sealed class WaitAction : ObjectActionRule {
            public WaitAction(ActorBinderBase owner) : base(new WaitHandler { Owner = owner }.Run) { }
            private sealed class WaitHandler {
                public ActorBinderBase Owner;

                public WaitHandler() {
                }

                public void Run(object value) {
                    Owner.Target().GetTag();
                }
            }
        }

        internal sealed class PassTurnAction : ObjectActionRule {
            public PassTurnAction(ActorBinderBase owner) : base(new PassTurnHandler { Owner = owner }.Run) { }
            private sealed class PassTurnHandler {
                public ActorBinderBase Owner;

                public PassTurnHandler() {
                }

                public void Run(object value) {
                    // SimpleBehaviorSet runs this under EgModeFilter(true) for an ItemReceived
                    // tagged with the target.
                    Owner.Target().Deactivate();
                }
            }
        }

        internal sealed class AbortAction : ObjectActionRule {
            public AbortAction(ActorBinderBase owner) : base(new AbortHandler { Owner = owner }.Run) { }
            private sealed class AbortHandler {
                public ActorBinderBase Owner;

                public AbortHandler() {
                }

                public void Run(object value) {
                    // Listed after PassTurnAction in the same SimpleBehaviorSet selector.
                    Owner.Target().NotifyListeners();
                }
            }
        }
	}
}
