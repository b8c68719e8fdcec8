/*
 * Provides the guards and actions that the story-reward rule trees are assembled from, each an
 * ObjectGuard (a predicate plus a child rule) or an ObjectActionRule (one action delegate). Nodes
 * with parameters keep them, together with the owning binder, in a private helper object whose
 * Matches or Run method is passed to the base constructor; parameterless guards pass a static
 * method instead. At run time every action reaches the StoryRewardController through
 * Owner.Subject(), and several cast it to App.Actions.Context<StoryRewardController> or
 * ViewMediator<StoryRewardController>, so the subject must also be of those types.
 */
using System;
using System.Collections.Generic;
using Algorithms;
using AnimationData;
using App.Core;
using App.Scenes;
using App.Threading;
using App.Views;
using Archive;
using Behaviors;
using Commands;
using Common2;
using Configuration;
using Core;
using Game2;
using Handlers;
using Hud;
using Logging;
using Messages;
using Models;
using Nodes;
using Sessions;
using Text2;
using TutorialSteps;

namespace Features {
	/// <summary>
	/// Base for binders that hold one StoryRewardController and one selected record; subclasses
	/// only supply the tree from Behaviors().
	/// </summary>
	public abstract class ActionBinderBase {
		/// <summary>
		/// Written by SelectNodeAction, SelectEntryAction and ApplyHGAction, and read by
		/// IssueRequestAction. It keeps its value across events until overwritten, and
		/// SelectNodeAction writes null when the payload is not a TimedRecord.
		/// </summary>
		private TimedRecord selectedRecord;
		/// <summary>
		/// Read through Subject() each time an action runs rather than captured when a node is
		/// built, so it can be set or replaced after the tree exists.
		/// </summary>
		private StoryRewardController subject;

		/// <summary>
		/// Implementations build fresh nodes that keep a reference back to this binder.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public abstract RuleNode<object> Behaviors();

		[System.Runtime.CompilerServices.SpecialName]
		public StoryRewardController Subject() {
			return subject;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetSubject(StoryRewardController value) {
			subject = value;
		}

		/// <summary>
		/// Matches a ComponentMessage whose component is RewardTextData; null and any other message
		/// type fail.
		/// </summary>
		internal sealed class FJTargetFilter : ObjectGuard {
            public FJTargetFilter(RuleNode<object> child) : base(Matches, child) { }
            private static Func<object, bool> cachedMatch;

            private static bool Matches(object value) {
                return value != null && value is ComponentMessage && (value as ComponentMessage).component is RewardTextData;
            }
        }

        /// <summary>
        /// Guards on the Quality of the record behind a PayloadEventArgs, taken either directly as
        /// a TimedRecord or as a LevelLink's meta record.
        /// </summary>
        internal sealed class MatchNodeBehavior : ObjectGuard {
            public MatchNodeBehavior(Quality kind, RuleNode<object> child) : base(new MatchNodeFilter { Kind = kind }.Matches, child) { }
            private sealed class MatchNodeFilter {
                public Quality Kind;

                public MatchNodeFilter() {
                }

                public bool Matches(object value) {
                    // Precondition: the event is a PayloadEventArgs whose payload is a TimedRecord
                    // or a LevelLink; the LevelLink path is tried only when the TimedRecord cast
                    // gives null.
                    TimedRecord record = (value as PayloadEventArgs).GetPayload() as TimedRecord;
                    if (null == record) {
                        record = ((value as PayloadEventArgs).GetPayload() as LevelLink).GetMeta();
                    }
                    // A LevelLink whose GetMeta() returns null fails here instead of comparing
                    // kinds.
                    return (null != record) && (Kind == record.GetKind());
                }
            }
        }

        /// <summary>
        /// Uses the same record lookup as MatchNodeFilter, but passes when the record's container
        /// has a non-empty Title. DefaultBehaviorSet uses it to pick label ug over showing the
        /// story view with uH.
        /// </summary>
        internal sealed class HasNamedNodeFilter : ObjectGuard {
            public HasNamedNodeFilter(RuleNode<object> child) : base(Matches, child) { }
            private static Func<object, bool> cachedMatch;

            private static bool Matches(object value) {
                TimedRecord record = (value as PayloadEventArgs).GetPayload() as TimedRecord;
                if (null == record) {
                    record = ((value as PayloadEventArgs).GetPayload() as LevelLink).GetMeta();
                }
                return (null != record) && (!string.IsNullOrEmpty(record.GetContainer().Title));
            }
        }

        /// <summary>
        /// Passes for LevelLink payloads, while IsNodeFilter passes for TimedRecord ones; a payload
        /// of any other type passes neither.
        /// </summary>
        internal sealed class IsGroupNodeFilter : ObjectGuard {
            public IsGroupNodeFilter(RuleNode<object> child) : base(Matches, child) { }
            private static Func<object, bool> cachedMatch;

            private static bool Matches(object value) {
                return (value as PayloadEventArgs).GetPayload() is LevelLink;
            }
        }

        internal sealed class IsNodeFilter : ObjectGuard {
            public IsNodeFilter(RuleNode<object> child) : base(Matches, child) { }
            private static Func<object, bool> cachedMatch;

            private static bool Matches(object value) {
                return (value as PayloadEventArgs).GetPayload() is TimedRecord;
            }
        }

        /// <summary>
        /// Tests whether the styled element's container carries the tag given at construction; the
        /// message component must be an ElementStyled.
        /// </summary>
        internal sealed class NameMatchBehavior : ObjectGuard {
            public NameMatchBehavior(string text, RuleNode<object> child) : base(new NameMatchFilter { Text = text }.Matches, child) { }
            private sealed class NameMatchFilter {
                public string Text;

                public NameMatchFilter() {
                }

                public bool Matches(object value) {
                    ElementStyled styled = (value as ComponentMessage).component as ElementStyled;
                    return styled.Element.GetContainer().HasTag(Text);
                }
            }
        }

        /// <summary>
        /// Compares Flag with the return value of Subject().Deactivate(), calling that method on
        /// every evaluation. With Flag false, as in DefaultBehaviorSet, the guard passes when
        /// Deactivate returns false.
        /// </summary>
        internal sealed class FlagCheckBehavior : ObjectGuard {
            public FlagCheckBehavior(ActionBinderBase owner, bool flag, RuleNode<object> child) : base(new FlagCheckFilter { Owner = owner, Flag = flag }.Matches, child) { }
            private sealed class FlagCheckFilter {
                public ActionBinderBase Owner;
                public bool Flag;

                public FlagCheckFilter() {
                }

                public bool Matches(object value) {
                    return Flag == Owner.Subject().Deactivate();
                }
            }
        }

        /// <summary>
        /// The string constructor checks one widget key; the array constructor passes only when
        /// every listed key is empty.
        /// </summary>
        internal sealed class EmptyPartsBehavior : ObjectGuard {
            public EmptyPartsBehavior(ActionBinderBase owner, string key, RuleNode<object> child) : base(new EmptyCheckFilter { Owner = owner, Key = key }.Matches, child) { }
            public EmptyPartsBehavior(ActionBinderBase owner, string[] keys, RuleNode<object> child) : base(new AllEmptyFilter { Owner = owner, Keys = keys }.Matches, child) { }
            private sealed class EmptyCheckFilter {
                public ActionBinderBase Owner;
                public string Key;

                public EmptyCheckFilter() {
                }

                public bool Matches(object value) {
                    // Looks the key up through the subject viewed as
                    // ViewMediator<StoryRewardController>, casts the widget to a Table, and passes
                    // when its a() collection has Count 0.
                    return 0 == ((Table<WidgetWindow, LifeViewMonoBehaviour.WidgetWindowBase>)(Owner.Subject() as ViewMediator<StoryRewardController>).GetName().Catalog().FindWidget(Key)).a().Count;
                }
            }

            private sealed class AllEmptyFilter {
                public ActionBinderBase Owner;
                public string[] Keys;

                public AllEmptyFilter() {
                }

                public bool Matches(object value) {
                    // Returns false at the first key whose collection is not empty; an empty Keys
                    // array checks nothing and returns true.
                    foreach (string key in Keys) {
                        if (((Table<WidgetWindow, LifeViewMonoBehaviour.WidgetWindowBase>)((ViewMediator<StoryRewardController>)Owner.Subject()).GetName().Catalog().FindWidget(key)).a().Count != 0) {
                            return false;
                        }
                    }
                    return true;
                }
            }
        }

        internal sealed class OwnerMatchBehavior : ObjectGuard {
            public OwnerMatchBehavior(ActionBinderBase owner, RuleNode<object> child) : base(new OwnerMatchFilter { Owner = owner }.Matches, child) { }
            private sealed class OwnerMatchFilter {
                public ActionBinderBase Owner;

                public OwnerMatchFilter() {
                }

                public bool Matches(object value) {
                    ItemReceived received = (value as ComponentMessage).component as ItemReceived;
                    // Casting to object makes this a reference comparison, so the guard passes
                    // only when Tag is the very subject instance, whatever equality that type
                    // defines.
                    return (object)Owner.Subject() == received.Tag;
                }
            }
        }

        /// <summary>
        /// Same shape as FJTargetFilter, but matches a ComponentMessage whose component is
        /// ResponseData.
        /// </summary>
        internal sealed class IsHGTargetFilter : ObjectGuard {
            public IsHGTargetFilter(RuleNode<object> child) : base(Matches, child) { }
            private static Func<object, bool> cachedMatch;

            private static bool Matches(object value) {
                return (value != null) && (value is ComponentMessage) && (value as ComponentMessage).component is ResponseData;
            }
        }

        internal sealed class ApplyValueAction : ObjectActionRule {
            public ApplyValueAction(ActionBinderBase owner) : base(new ApplyValueHandler { Owner = owner }.Run) { }
            private sealed class ApplyValueHandler {
                public ActionBinderBase Owner;

                public ApplyValueHandler() {
                }

                public void Run(object value) {
                    RewardTextData reward = (value as ComponentMessage).component as RewardTextData;
                    // The message must carry RewardTextData, which FJTargetFilter checks in the
                    // slot that uses this action.
                    Owner.Subject().SetTag(reward.rewardText);
                }
            }
        }

        internal sealed class SubmitAction : ObjectActionRule {
            public SubmitAction(ActionBinderBase owner) : base(new SubmitHandler { Owner = owner }.Run) { }
            private sealed class SubmitHandler {
                public ActionBinderBase Owner;

                public SubmitHandler() {
                }

                public void Run(object value) {
                    // In DefaultBehaviorSet's TW sequence this comes after SelectNodeAction, so
                    // the record is already stored when the story loader closes.
                    Owner.Subject().CloseStoryLoader();
                }
            }
        }

        internal sealed class CancelAction : ObjectActionRule {
            public CancelAction(ActionBinderBase owner) : base(new CancelHandler { Owner = owner }.Run) { }
            private sealed class CancelHandler {
                public ActionBinderBase Owner;

                public CancelHandler() {
                }

                public void Run(object value) {
                    // Closes only the item loaders, whereas ResetAction calls CloseAll.
                    Owner.Subject().CloseItemLoaders();
                }
            }
        }

        internal sealed class ResetAction : ObjectActionRule {
            public ResetAction(ActionBinderBase owner) : base(new ResetHandler { Owner = owner }.Run) { }
            private sealed class ResetHandler {
                public ActionBinderBase Owner;

                public ResetHandler() {
                }

                public void Run(object value) {
                    // DefaultBehaviorSet uses this for Tu and TV, at the start of the Tv sequence,
                    // and as the last TradeClick alternative.
                    Owner.Subject().CloseAll();
                }
            }
        }

        internal sealed class SelectNodeAction : ObjectActionRule {
            public SelectNodeAction(ActionBinderBase owner) : base(new SelectNodeHandler { Owner = owner }.Run) { }
            private sealed class SelectNodeHandler {
                public ActionBinderBase Owner;

                public SelectNodeHandler() {
                }

                public void Run(object value) {
                    // Overwrites the previous selection with the payload as a TimedRecord, or with
                    // null for any other payload.
                    TimedRecord record = (value as PayloadEventArgs).GetPayload() as TimedRecord;
                    Owner.selectedRecord = record;
                }
            }
        }

        internal sealed class SelectEntryAction : ObjectActionRule {
            public SelectEntryAction(ActionBinderBase owner) : base(new SelectEntryHandler { Owner = owner }.Run) { }
            private sealed class SelectEntryHandler {
                public ActionBinderBase Owner;

                public SelectEntryHandler() {
                }

                public void Run(object value) {
                    ElementStyled styled = (value as ComponentMessage).component as ElementStyled;
                    // Stores the element itself, so a later IssueRequestAction sends this element
                    // as the request source.
                    Owner.selectedRecord = styled.Element;
                }
            }
        }

        internal sealed class IssueRequestAction : ObjectActionRule {
            public IssueRequestAction(ActionBinderBase owner) : base(new IssueRequestHandler { Owner = owner }.Run) { }
            private sealed class IssueRequestHandler {
                public ActionBinderBase Owner;

                public IssueRequestHandler() {
                }

                /// <summary>
                /// Source is the stored selectedRecord, not anything from this event: whatever the
                /// last storing action left there, or null if none has run.
                /// </summary>
                public void Run(object value) {
                    ((App.Actions.Context<StoryRewardController>)Owner.Subject()).b().A(new BasicRequest() {
                        Context = new StartEvent(),
                        Source = Owner.selectedRecord
                    });
                }
            }
        }

        internal sealed class IssueNodeRequestAction : ObjectActionRule {
            public IssueNodeRequestAction(ActionBinderBase owner) : base(new IssueNodeRequestHandler { Owner = owner }.Run) { }
            private sealed class IssueNodeRequestHandler {
                public ActionBinderBase Owner;

                public IssueNodeRequestHandler() {
                }

                public void Run(object value) {
                    // Unlike IssueRequestAction, the source comes from this event's payload, and
                    // selectedRecord is left unchanged.
                    TimedRecord record = (value as PayloadEventArgs).GetPayload() as TimedRecord;
                    ((App.Actions.Context<StoryRewardController>)Owner.Subject()).b().A(new BasicRequest() {
                        Context = new StartEvent(),
                        Source = record
                    });
                }
            }
        }

        internal sealed class ApplyNodeLabelAction : ObjectActionRule {
            public ApplyNodeLabelAction(ActionBinderBase owner, string label) : base(new ApplyNodeLabelHandler { Owner = owner, Label = label }.Run) { }
            private sealed class ApplyNodeLabelHandler {
                public ActionBinderBase Owner;
                public string Label;

                public ApplyNodeLabelHandler() {
                }

                public void Run(object value) {
                    // A payload that is not a TimedRecord reaches AddItemLoader as null.
                    TimedRecord record = (value as PayloadEventArgs).GetPayload() as TimedRecord;
                    Owner.Subject().AddItemLoader(record, Label);
                }
            }
        }

        internal sealed class ApplyHGAction : ObjectActionRule {
            public ApplyHGAction(ActionBinderBase owner) : base(new ApplyHGHandler { Owner = owner }.Run) { }
            private sealed class ApplyHGHandler {
                public ActionBinderBase Owner;

                public ApplyHGHandler() {
                }

                public void Run(object value) {
                    // Records the response origin as the selection before adding its loader, so a
                    // later IssueRequestAction targets it; the response's Tag serves as the loader
                    // label.
                    ResponseData response = (value as ComponentMessage).component as ResponseData;
                    Owner.selectedRecord = response.Origin;
                    Owner.Subject().AddItemLoader(response.Origin, response.Tag);
                }
            }
        }

        internal sealed class ApplyEntryLabelAction : ObjectActionRule {
            public ApplyEntryLabelAction(ActionBinderBase owner, string label) : base(new ApplyEntryLabelHandler { Owner = owner, Label = label }.Run) { }
            private sealed class ApplyEntryLabelHandler {
                public ActionBinderBase Owner;
                public string Label;

                public ApplyEntryLabelHandler() {
                }

                public void Run(object value) {
                    ElementStyled styled = (value as ComponentMessage).component as ElementStyled;
                    // The record here is the ElementStyled's Element taken from a
                    // ComponentMessage, not a PayloadEventArgs payload as in ApplyNodeLabelAction.
                    Owner.Subject().AddItemLoader(styled.Element, Label);
                }
            }
        }

        internal sealed class SetNodeLabelAction : ObjectActionRule {
            public SetNodeLabelAction(ActionBinderBase owner, string label) : base(new SetNodeLabelHandler { Owner = owner, Label = label }.Run) { }
            private sealed class SetNodeLabelHandler {
                public ActionBinderBase Owner;
                public string Label;

                public SetNodeLabelHandler() {
                }

                public void Run(object value) {
                    TimedRecord record = (value as PayloadEventArgs).GetPayload() as TimedRecord;
                    // Shows the story view for the payload record with the fixed label, instead of
                    // adding an item loader.
                    Owner.Subject().ShowStoryView(record, Label);
                }
            }
        }

        internal sealed class SetEntryLabelAction : ObjectActionRule {
            public SetEntryLabelAction(ActionBinderBase owner, string label) : base(new SetEntryLabelHandler { Owner = owner, Label = label }.Run) { }
            private sealed class SetEntryLabelHandler {
                public ActionBinderBase Owner;
                public string Label;

                public SetEntryLabelHandler() {
                }

                public void Run(object value) {
                    ElementStyled styled = (value as ComponentMessage).component as ElementStyled;
                    Owner.Subject().ShowStoryView(styled.Element, Label);
                }
            }
        }

        internal sealed class SpawnUnitAction : ObjectActionRule {
            public SpawnUnitAction(ActionBinderBase owner) : base(new SpawnUnitHandler { Owner = owner }.Run) { }
            private sealed class SpawnUnitHandler {
                public ActionBinderBase Owner;

                public SpawnUnitHandler() {
                }

                public void Run(object value) {
                    LevelLink link = (value as PayloadEventArgs).GetPayload() as LevelLink;
                    // Dispatches only for a LevelLink that has a node. The message carries the
                    // node as Owner, the link's origin as Parent and its meta record as Child.
                    if (link != null && link.HasNode()) {
                        ((App.Actions.Context<StoryRewardController>)Owner.Subject()).b().A(new LinkMessage() {
                            Owner = link.GetNode(),
                            Parent = link.GetOrigin(),
                            Child = link.GetMeta()
                        });
                    }
                }
            }
        }

        internal sealed class CastSkillAction : ObjectActionRule {
            public CastSkillAction(ActionBinderBase owner) : base(new CastSkillHandler { Owner = owner }.Run) { }
            private sealed class CastSkillHandler {
                public ActionBinderBase Owner;
                /// <summary>
                /// Lazily cached delegate for IsBlock, shared by every handler instance once first
                /// assigned.
                /// </summary>
                private static Func<RequirementNode, bool> blockFilter;

                public CastSkillHandler() {
                }

                public void Run(object value) {
                    LevelLink link = (value as PayloadEventArgs).GetPayload() as LevelLink;
                    // Nothing is sent unless the payload is a LevelLink whose origin returns
                    // non-null values from both Children() and GetSecondaryNodes().
                    if (link != null) {
                        GroupRecord origin = link.GetOrigin();
                        if ((null != origin.Children()) && (null != origin.GetSecondaryNodes())) {
                            MapItem hit = null;
                            // Only a meta record whose container category is ShortcutKey.je
                            // searches for a hit. Any other category goes straight to the
                            // RewardUpdateMessage with Kind Tv, the origin's children, its
                            // secondary nodes and its owner components.
                            if (ShortcutKey.je == ((ModelEntity)link.GetMeta().GetContainer()).Category) {
                                SecondaryItem root = ((App.Actions.Context<StoryRewardController>)Owner.Subject()).a().A<TrackedItems>().Root();
                                ICollection<RequirementNode> targets = (origin as Query).Targets();
                                if (blockFilter == null) {
                                    blockFilter = IsBlock;
                                }
                                // Walks the Block targets in the order Enumerables.H yields them
                                // and keeps the first non-null FindHit against the tracked-items
                                // root.
                                foreach (RequirementNode target in Enumerables.H<RequirementNode>(targets, blockFilter)) {
                                    hit = (target as Block).FindHit(root, true);
                                    if (null != hit) {
                                        break;
                                    }
                                }
                            }
                            // With a hit, a move tween of 0.75 duration and then a view attach at
                            // position (0, -2, 0) are dispatched, and the early return skips the
                            // reward update.
                            if (null != hit) {
                                ((Dispatcher)((App.Actions.Context<StoryRewardController>)Owner.Subject()).B()).A(new MoveTweenData() {
                                    Target = hit,
                                    Duration = 0.75f
                                });
                                ((Dispatcher)((App.Actions.Context<StoryRewardController>)Owner.Subject()).B()).A(new ViewAttachRequest() {
                                    TargetKind = hit,
                                    PrefabPath = Messages2.Ir(),
                                    Position = new ClientConfig(0f, -2f, 0f)
                                });
                                return;
                            }
                            ((Dispatcher)((App.Actions.Context<StoryRewardController>)Owner.Subject()).B()).A(new RewardUpdateMessage() {
                                Kind = ButtonAction.Tv,
                                Reward = origin.Children(),
                                Arguments = new object[] {
                                    origin.GetSecondaryNodes(),
                                    Enumerables.I<Component2>(origin.GetOwner())
                                }
                            });
                        }
                    }
                }

                /// <summary>
                /// Type test used as the target filter in Run.
                /// </summary>
                private static bool IsBlock(RequirementNode node) {
                    return TypeUtil.Is<Block>(node);
                }
            }
        }

        internal sealed class SetActiveNodeAction : ObjectActionRule {
            public SetActiveNodeAction(ActionBinderBase owner) : base(new SetActiveNodeHandler { Owner = owner }.Run) { }
            private sealed class SetActiveNodeHandler {
                public ActionBinderBase Owner;

                public SetActiveNodeHandler() {
                }

                public void Run(object value) {
                    TimedRecord record = (value as PayloadEventArgs).GetPayload() as TimedRecord;
                    // DefaultBehaviorSet runs this after issuing a request for the same payload
                    // record and closing the item loaders.
                    Owner.Subject().ShowStoryReward(record);
                }
            }
        }

        internal sealed class HideAction : ObjectActionRule {
            public HideAction(ActionBinderBase owner) : base(new HideHandler { Owner = owner }.Run) { }
            private sealed class HideHandler {
                public ActionBinderBase Owner;

                public HideHandler() {
                }

                public void Run(object value) {
                    Owner.Subject().GetName();
                }
            }
        }

        internal sealed class ShowAction : ObjectActionRule {
            public ShowAction(ActionBinderBase owner) : base(new ShowHandler { Owner = owner }.Run) { }
            private sealed class ShowHandler {
                public ActionBinderBase Owner;

                public ShowHandler() {
                }

                public void Run(object value) {
                    Owner.Subject().GetTag();
                }
            }
        }

        /// <summary>
        /// Opens most DefaultBehaviorSet sequences, before entries are selected or labelled.
        /// </summary>
        public sealed class OpenMenuAction : ObjectActionRule {
            public OpenMenuAction(ActionBinderBase owner) : base(new OpenMenuHandler { Owner = owner }.Run) { }
            private sealed class OpenMenuHandler {
                public ActionBinderBase Owner;

                public OpenMenuHandler() {
                }

                /// <summary>
                /// Sends two messages through the subject's dispatcher in this order: an
                /// EventPayload named by Messages2.IO(), then a SceneStateMarkerC.
                /// </summary>
                public void Run(object value) {
                    ((Dispatcher)((App.Actions.Context<StoryRewardController>)Owner.Subject()).B()).A(new EventPayload() {
                        Name = Messages2.IO()
                    });
                    ((Dispatcher)((App.Actions.Context<StoryRewardController>)Owner.Subject()).B()).A(new SceneStateMarkerC());
                }
            }
        }
	}
}
