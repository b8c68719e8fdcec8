/*
 * Provides the building blocks for rule trees that react to UI and component events. An abstract
 * base holds four pieces of shared state: a ViewNavigator context, a source Slot, a scope
 * LinkedNode and a Component2 array. Nested filter and action classes capture the owning instance.
 * Each filter wraps a predicate that tests the incoming object or the owner's state. Each action
 * wraps a handler that reads the event and owner state, then calls navigator methods or sends a
 * request. Subclasses compose these in BuildRules. SetContext and SetSource must run before the
 * rules read them, and SetTargetsAction is what fills scope and items for HasItemsFilter and
 * SaveEntryAction.
 */
using System;
using System.Collections.Generic;

using Algorithms;
using AnimationData;
using App.Scenes;
using App.Threading;
using App.Views;
using Archive;
using Behaviors;
using Commands;
using Configuration;
using Core;
using Game2;
using Handlers;
using Hud;
using Logging;
using Models;
using Nodes;
using Sessions;
using TutorialSteps;

namespace App.Scenery
{
    /// <summary>
    /// Events reach the nested rules in one of two shapes: a ComponentMessage whose component field
    /// is cast to a specific message type, or a PayloadEventArgs whose payload is an object array
    /// with the subject in slot 0. Most nested classes cast with as and dereference at once, so
    /// each rule must only be reached by the shape it expects.
    /// </summary>
    public abstract class RuleDefinition : Game2.RuleBase
    {
        /// <summary>
        /// Subclasses return the root of their tree here. The nested rules they create hold this
        /// instance as Owner and read its state each time they match or apply, not when the tree is
        /// built.
        /// </summary>
        public abstract RuleNode<object> BuildRules();
        /// <summary>
        /// Casts the context to App.Actions.Context&lt;ViewNavigator&gt; and returns its B(), so
        /// SetContext must already hold an object of that type. Actions that dispatch cast this
        /// result to Dispatcher.
        /// </summary>
        public IEntityContext GetRoot()
        {
            return ((App.Actions.Context<ViewNavigator>)this.GetContext()).B();
        }
        /// <summary>
        /// Routes the base class's A to GetRoot so both return the same object.
        /// </summary>
        public override IEntityContext A() { return this.GetRoot(); }
        /// <summary>
        /// Set through SetContext and read by most actions, either directly or through GetRoot. It
        /// is null until set.
        /// </summary>
        private ViewNavigator context;
        public ViewNavigator GetContext()
        {
            return this.context;
        }
        public void SetContext(ViewNavigator u)
        {
            this.context = u;
        }
        /// <summary>
        /// Compared with a message field in the IdMatch, NameMatch, CodeMatch and TagMatch filters,
        /// used as the key into the navigator's GetName() entry, and passed as State on requests.
        /// ClearUnlinkedAction casts it to ModelEntity and LinkAction to RequirementNode, so when
        /// those run it must also be of those types.
        /// </summary>
        private Slot source;
        public Slot GetSource()
        {
            return this.source;
        }
        public void SetSource(Slot u)
        {
            this.source = u;
        }
        /// <summary>
        /// Among the nested rules only SetTargetsAction writes it, from payload slot 0.
        /// HasItemsFilter and SaveEntryAction read it, so they depend on an earlier
        /// SetTargetsAction run.
        /// </summary>
        private LinkedNode scope;
        public LinkedNode GetScope()
        {
            return this.scope;
        }
        public void SetScope(LinkedNode u)
        {
            this.scope = u;
        }
        /// <summary>
        /// Replaced on each SetTargetsAction run, with null when payload slot 1 is not a
        /// Component2[]. SaveEntryAction passes it on to ShowCategoryView.
        /// </summary>
        private Component2[] items;
        public Component2[] GetItems()
        {
            return this.items;
        }
        public void SetItems(Component2[] u)
        {
            this.items = u;
        }
        /// <summary>
        /// All four state fields start null, so callers set context and source before the rules
        /// from BuildRules run.
        /// </summary>
        protected RuleDefinition()
        {
        }

        /// <summary>
        /// Matches when the owner's current source equals the context of the ItemBatchMessage
        /// inside a ComponentMessage. The source is the receiver of Equals, so it must be set
        /// before matching.
        /// </summary>
        internal class IdMatchFilter : ObjectGuard
        {
            public IdMatchFilter(RuleDefinition owner, RuleNode<object> child) : base(new IdMatchPredicate { Owner = owner }.Matches, child) { }
            /// <summary>
            /// Holds the captured owner in a field so that Matches can be handed to the base
            /// constructor as a delegate. The other parameterised filters and actions below use the
            /// same pattern for their captured values.
            /// </summary>
            private sealed class IdMatchPredicate
            {
                public RuleDefinition Owner;

                public bool Matches(object u)
                {
                    // Expects u to be a ComponentMessage whose component is an ItemBatchMessage.
                    // Any other shape leaves a null from as, and the member access then throws.
                    return Owner.GetSource().Equals(((u as ComponentMessage).component as ItemBatchMessage).context);
                }
            }
        }

        /// <summary>
        /// Same test as IdMatchFilter, but against the context of an ItemMessage.
        /// </summary>
        internal class NameMatchFilter : ObjectGuard
        {
            public NameMatchFilter(RuleDefinition owner, RuleNode<object> child) : base(new NameMatchPredicate { Owner = owner }.Matches, child) { }
            private sealed class NameMatchPredicate
            {
                public RuleDefinition Owner;

                public bool Matches(object u)
                {
                    return Owner.GetSource().Equals(((u as ComponentMessage).component as ItemMessage).context);
                }
            }
        }

        /// <summary>
        /// Same test, against the Value of an EventPayload component.
        /// </summary>
        internal class CodeMatchFilter : ObjectGuard
        {
            public CodeMatchFilter(RuleDefinition owner, RuleNode<object> child) : base(new CodeMatchPredicate { Owner = owner }.Matches, child) { }
            private sealed class CodeMatchPredicate
            {
                public RuleDefinition Owner;

                public bool Matches(object u)
                {
                    return Owner.GetSource().Equals(((u as ComponentMessage).component as EventPayload).Value);
                }
            }
        }

        /// <summary>
        /// Same test, against the Tag of a GroupAssigned component.
        /// </summary>
        internal class TagMatchFilter : ObjectGuard
        {
            public TagMatchFilter(RuleDefinition owner, RuleNode<object> child) : base(new TagMatchPredicate { Owner = owner }.Matches, child) { }
            private sealed class TagMatchPredicate
            {
                public RuleDefinition Owner;

                public bool Matches(object u)
                {
                    return Owner.GetSource().Equals(((u as ComponentMessage).component as GroupAssigned).Tag);
                }
            }
        }

        /// <summary>
        /// Matches a PayloadEventArgs whose GetSource() equals the captured ButtonAction. The is
        /// check comes first and &amp;&amp; short-circuits, so any other object, including null,
        /// yields false instead of throwing.
        /// </summary>
        internal class ScopeFilter : ObjectGuard
        {
            public ScopeFilter(ButtonAction scope, RuleNode<object> child) : base(new ScopePredicate { Scope = scope }.Matches, child) { }
            private sealed class ScopePredicate
            {
                public ButtonAction Scope;

                public bool Matches(object u)
                {
                    return u is PayloadEventArgs && Scope == (u as PayloadEventArgs).GetSource();
                }
            }
        }

        /// <summary>
        /// Matches a PayloadEventArgs whose GetLabel() equals the captured key under string.Equals,
        /// which is ordinal and case-sensitive. A null key throws on the first PayloadEventArgs it
        /// sees.
        /// </summary>
        internal class KeyFilter : ObjectGuard
        {
            public KeyFilter(string key, RuleNode<object> child) : base(new KeyPredicate { Key = key }.Matches, child) { }
            private sealed class KeyPredicate
            {
                public string Key;

                public bool Matches(object u)
                {
                    return u is PayloadEventArgs && Key.Equals((u as PayloadEventArgs).GetLabel());
                }
            }
        }

        /// <summary>
        /// Static predicate with no owner: it hands the batch's items and IsPending to
        /// Enumerables.a and returns the result. RemoveMatchesAction filters with an identical
        /// parent test, so a change to one should be made in both.
        /// </summary>
        internal class PendingItemsFilter : ObjectGuard
        {
            public PendingItemsFilter(RuleNode<object> child) : base(Matches, child) { }
            private static bool Matches(object u)
            {
                var message = (u as ComponentMessage).component as ItemBatchMessage;
                ICollection<Unit> items = message.items;
                return Enumerables.a<Unit>(items, IsPending);
            }
            private static bool IsPending(Unit u)
            {
                return EffectTable.mY == u.GetParent();
            }
        }

        /// <summary>
        /// Expects payload slot 0 to be a Unit, and matches when its bonus's owner is a Block. The
        /// is test gives false for a null owner, so only GetBonus() itself must be non-null.
        /// </summary>
        internal class ItemTypeFilter : ObjectGuard
        {
            public ItemTypeFilter(RuleNode<object> child) : base(Matches, child) { }
            private static bool Matches(object u)
            {
                var item = ((u as PayloadEventArgs).GetPayload() as object[])[0] as Unit;
                return item.GetBonus().GetOwner() is Block;
            }
        }

        /// <summary>
        /// Matches when the bonus owner's Category equals the captured ShortcutKey. The owner must
        /// be null or a ModelEntity: the cast at the null check throws for any other type, while
        /// null returns false before Category is read.
        /// </summary>
        internal class StatusFilter : ObjectGuard
        {
            public StatusFilter(ShortcutKey type, RuleNode<object> child) : base(new StatusPredicate { Type = type }.Matches, child) { }
            private sealed class StatusPredicate
            {
                public ShortcutKey Type;

                public bool Matches(object u)
                {
                    var item = ((u as PayloadEventArgs).GetPayload() as object[])[0] as Unit;

                    if (null == (ModelEntity)item.GetBonus().GetOwner()) return false;

                    return Type == ((ModelEntity)item.GetBonus().GetOwner()).Category;
                }
            }
        }

        /// <summary>
        /// Like ItemTypeFilter, but matches when the bonus owner is a ValueRange.
        /// </summary>
        internal class LinkTypeFilter : ObjectGuard
        {
            public LinkTypeFilter(RuleNode<object> child) : base(Matches, child) { }
            private static bool Matches(object u)
            {
                var item = ((u as PayloadEventArgs).GetPayload() as object[])[0] as Unit;
                return item.GetBonus().GetOwner() is ValueRange;
            }
        }

        /// <summary>
        /// Two-level test on the Unit in slot 0. The bonus owner's linked Query nodes go to
        /// Enumerables.a with HasShortcutTarget, which in turn hands each query's targets to
        /// Enumerables.a with IsShortcut.
        /// </summary>
        internal class NestedItemsFilter : ObjectGuard
        {
            public NestedItemsFilter(RuleNode<object> child) : base(Matches, child) { }
            private static bool Matches(object u)
            {
                var item = ((u as PayloadEventArgs).GetPayload() as object[])[0] as Unit;
                ICollection<Query> queries = item.GetBonus().GetOwner().GetLinkedNodes();
                return Enumerables.a<Query>(queries, HasShortcutTarget);
            }
            private static bool HasShortcutTarget(Query query)
            {
                ICollection<RequirementNode> targets = query.Targets();
                return Enumerables.a<RequirementNode>(targets, IsShortcut);
            }
            /// <summary>
            /// Each target must be a ModelEntity for the cast to succeed.
            /// </summary>
            private static bool IsShortcut(RequirementNode node)
            {
                return ShortcutKey.je == ((ModelEntity)node).Category;
            }
        }

        /// <summary>
        /// Compares the bonus DisplayName with the captured text, treating null and empty as the
        /// same value. Traces: empty text with a null name gives true; empty text with name "x"
        /// gives false; text "a" with name "a" gives true; text "a" with a null name gives false.
        /// The bonus must be a RequirementNode.
        /// </summary>
        internal class EmptyTextFilter : ObjectGuard
        {
            public EmptyTextFilter(string text, RuleNode<object> child) : base(new EmptyTextPredicate { Text = text }.Matches, child) { }
            private sealed class EmptyTextPredicate
            {
                public string Text;

                public bool Matches(object u)
                {
                    var item = ((u as PayloadEventArgs).GetPayload() as object[])[0] as Unit;
                    // Both sides being empty or null counts as a match. Without this line an empty
                    // text could never match, since the next test requires a non-empty name.
                    if (string.IsNullOrEmpty(Text) && string.IsNullOrEmpty(((RequirementNode)item.GetBonus()).DisplayName)) return true;
                    return !string.IsNullOrEmpty(((RequirementNode)item.GetBonus()).DisplayName) &&
                           ((RequirementNode)item.GetBonus()).DisplayName.Equals(Text);
                }
            }
        }

        /// <summary>
        /// Matches when the bonus, cast to ModelEntity, has an Id equal to the captured code.
        /// </summary>
        internal sealed class CounterFilter : ObjectGuard
        {
            public CounterFilter(uint code, RuleNode<object> child) : base(new CounterPredicate { Code = code }.Matches, child) { }
            private sealed class CounterPredicate
            {
                public uint Code;

                public bool Matches(object u)
                {
                    var args = u as PayloadEventArgs;
                    var item = (args.GetPayload() as object[])[0] as Unit;
                    return ((ModelEntity)item.GetBonus()).Id == Code;
                }
            }
        }

        /// <summary>
        /// Matches when the Unit's parent equals the captured EffectTable under ==.
        /// </summary>
        internal class ItemRefFilter : ObjectGuard
        {
            public ItemRefFilter(EffectTable target, RuleNode<object> child) : base(new ItemRefPredicate { Target = target }.Matches, child) { }
            private sealed class ItemRefPredicate
            {
                public EffectTable Target;

                public bool Matches(object u)
                {
                    var item = ((u as PayloadEventArgs).GetPayload() as object[])[0] as Unit;
                    return item.GetParent() == Target;
                }
            }
        }

        /// <summary>
        /// Like CounterFilter, but tests the bonus's Children(): they go to Enumerables.a with
        /// MatchesChild, which compares each child's Id with the code.
        /// </summary>
        internal sealed class ChildCounterFilter : ObjectGuard
        {
            public ChildCounterFilter(uint code, RuleNode<object> child) : base(new ChildCounterPredicate { Code = code }.Matches, child) { }
            private sealed class ChildCounterPredicate
            {
                public uint Code;

                public bool Matches(object u)
                {
                    var args = u as PayloadEventArgs;
                    var item = (args.GetPayload() as object[])[0] as Unit;
                    return Enumerables.a<RequirementNode>(item.GetBonus().Children(), this.MatchesChild);
                }
                /// <summary>
                /// An instance method rather than static so it can read the captured Code. Each
                /// child must be a ModelEntity.
                /// </summary>
                public bool MatchesChild(RequirementNode node)
                {
                    return ((ModelEntity)node).Id == Code;
                }
            }
        }

        /// <summary>
        /// Chooses between whenTrue and whenFalse from the owner's scope only, ignoring u.
        /// GetOwner() is reached only when HasModelType() is false, and scope must already be set
        /// by SetTargetsAction or the call throws.
        /// </summary>
        internal class HasItemsFilter : ObjectConditional
        {
            public HasItemsFilter(RuleDefinition owner, RuleNode<object> whenTrue, RuleNode<object> whenFalse) : base(new HasItemsPredicate { Owner = owner }.Matches, whenTrue, whenFalse) { }
            private sealed class HasItemsPredicate
            {
                public RuleDefinition Owner;

                public bool Matches(object u)
                {
                    return Owner.GetScope().HasModelType() || Owner.GetScope().GetOwner();
                }
            }
        }

        /// <summary>
        /// Static predicate that reads only u. Null or a non-PayloadEventArgs gives false;
        /// otherwise slot 0 is taken as a LinkedNode and its GetOwner() result is returned.
        /// </summary>
        internal class LinkedFilter : ObjectPredicateRule
        {
            public LinkedFilter(RuleDefinition owner, RuleNode<object> child) : base(Matches, child) { }
            private static bool Matches(object u)
            {
                if (null != u && u is PayloadEventArgs)
                {
                    var scope = ((u as PayloadEventArgs).GetPayload() as object[])[0] as LinkedNode;
                    return scope.GetOwner();
                }
                return false;
            }
        }

        /// <summary>
        /// Same guards as LinkedFilter, but returns HasModelType() of the LinkedNode in slot 0.
        /// </summary>
        internal class ValidFilter : ObjectPredicateRule
        {
            public ValidFilter(RuleDefinition owner, RuleNode<object> child) : base(Matches, child) { }
            private static bool Matches(object u)
            {
                if (null != u && u is PayloadEventArgs)
                {
                    var scope = ((u as PayloadEventArgs).GetPayload() as object[])[0] as LinkedNode;
                    return scope.HasModelType();
                }
                return false;
            }
        }

        /// <summary>
        /// Routes on the type of payload slot 0: a TextEntry selects whenTrue, and anything else,
        /// including null, selects whenFalse.
        /// </summary>
        internal class AttributeTypeFilter : ObjectConditional
        {
            public AttributeTypeFilter(RuleNode<object> whenTrue, RuleNode<object> whenFalse) : base(Matches, whenTrue, whenFalse) { }
            private static bool Matches(object u)
            {
                return ((u as PayloadEventArgs).GetPayload() as object[])[0] is TextEntry;
            }
        }

        /// <summary>
        /// Copies the payload into owner state for later rules. Slot 0 becomes scope only if it is
        /// a LinkedNode; otherwise the previous scope stays. Slot 1 becomes items if it is a
        /// Component2[]; otherwise items is set to null.
        /// </summary>
        internal class SetTargetsAction : ObjectActionRule
        {
            public SetTargetsAction(RuleDefinition owner) : base(new SetTargetsHandler { Owner = owner }.Apply) { }
            private sealed class SetTargetsHandler
            {
                public RuleDefinition Owner;

                public void Apply(object u)
                {
                    if (null != u && u is PayloadEventArgs)
                    {
                        var values = (u as PayloadEventArgs).GetPayload() as object[];
                        // Length checks guard short arrays. Example: payload [node] sets scope to
                        // node and items to null; payload [node, array] sets both; an empty
                        // payload keeps scope and clears items.
                        if (0 < values.Length && values[0] is LinkedNode)
                            Owner.SetScope(values[0] as LinkedNode);

                        if (1 < values.Length && values[1] is Component2[])
                            Owner.SetItems(values[1] as Component2[]);
                        else Owner.SetItems((Component2[])null);
                    }
                }
            }
        }

        /// <summary>
        /// Reaches the linked-node collection from the source, cast to ModelEntity, through
        /// GetOwner().Section5().GetItem(). It hands that collection and IsUnlinked to
        /// Enumerables.H and passes the result to Enumerables.I. It then shows a data view over the
        /// collection read again through the same chain, with the captured key.
        /// </summary>
        internal sealed class ClearUnlinkedAction : ObjectActionRule
        {
            public ClearUnlinkedAction(RuleDefinition owner, string key) : base(new ClearUnlinkedHandler { Owner = owner, Key = key }.Apply) { }
            private sealed class ClearUnlinkedHandler
            {
                public RuleDefinition Owner;
                public string Key;

                public void Apply(object u)
                {
                    ICollection<LinkedNode> nodes = ((ModelEntity)Owner.GetSource()).GetOwner().Section5().GetItem();
                    Enumerables.I<LinkedNode>(Enumerables.H<LinkedNode>(nodes, IsUnlinked));
                    Owner.GetContext().ShowDataView(((ModelEntity)Owner.GetSource()).GetOwner().Section5().GetItem(), Owner.GetSource(), Key);
                }
                private static bool IsUnlinked(LinkedNode node)
                {
                    return !node.HasModelType();
                }
            }
        }

        /// <summary>
        /// Shows the category view using the scope and items saved by SetTargetsAction and the
        /// linked-node list that LinkAction.Link stored in GetContext().GetName() under the source.
        /// Expects a ComponentMessage carrying an ItemBatchMessage, whose items are passed through.
        /// </summary>
        internal sealed class SaveEntryAction : ObjectActionRule
        {
            public SaveEntryAction(RuleDefinition owner, string key) : base(new SaveEntryHandler { Owner = owner, Key = key }.Apply) { }
            private sealed class SaveEntryHandler
            {
                public RuleDefinition Owner;
                public string Key;

                public void Apply(object u)
                {
                    var message = (u as ComponentMessage).component as ItemBatchMessage;

                    // The stored entry is cast to ICollection<LinkedNode>; the List<LinkedNode>
                    // that LinkAction.Link stores satisfies that cast.
                    Owner.GetContext().ShowCategoryView(Owner.GetScope(),
                        (ICollection<LinkedNode>)Owner.GetContext().GetName()[Owner.GetSource()],
                        message.items, Owner.GetSource(), Key, Owner.GetItems());
                }
            }
        }

        /// <summary>
        /// Shows the item view for the Unit in payload slot 0, with the source and the captured
        /// key.
        /// </summary>
        internal sealed class SaveNodeAction : ObjectActionRule
        {
            public SaveNodeAction(RuleDefinition owner, string key) : base(new SaveNodeHandler { Owner = owner, Key = key }.Apply) { }
            private sealed class SaveNodeHandler
            {
                public RuleDefinition Owner;
                public string Key;

                public void Apply(object u)
                {
                    var args = u as PayloadEventArgs;
                    var item = (args.GetPayload() as object[])[0] as Unit;
                    Owner.GetContext().ShowItemView(item, Owner.GetSource(), Key);
                }
            }
        }

        /// <summary>
        /// Replaces the LinkedNode in slot 0 with what Enumerables.D returns for its
        /// GetMatchingChildren(). It then runs LinkAction.Link on new args that keep the original
        /// source and label, so Link works from that child rather than from the node itself.
        /// </summary>
        internal sealed class ResolveAction : ObjectActionRule
        {
            public ResolveAction(RuleDefinition owner) : base(new ResolveHandler { Owner = owner }.Apply) { }
            private sealed class ResolveHandler
            {
                public RuleDefinition Owner;

                public void Apply(object u)
                {
                    var args = u as PayloadEventArgs;

                    var scope = (args.GetPayload() as object[])[0] as LinkedNode;
                    LinkedNode first = Enumerables.D<LinkedNode>(scope.GetMatchingChildren());

                    LinkAction.Link(Owner, new PayloadEventArgs(args.GetSource(), args.GetLabel(),
                         new object[] { first }));
                }
            }
        }

        /// <summary>
        /// Rule form of Link, for trees that link the node in slot 0 directly.
        /// </summary>
        internal class LinkAction : ObjectActionRule
        {
            public LinkAction(RuleDefinition owner) : base(new LinkHandler { Owner = owner }.Apply) { }
            /// <summary>
            /// Collects the components of each reachable node that meets its requirements. It keeps
            /// nodes that added components or have no model type. Only when a kept node lacks a
            /// model type does it store the kept list under the source and send a BatchItemRequest.
            /// Example: passing entries n1 (model, 2 components), n2 (no model, 0) and n3 (model,
            /// 0) give 2 components, kept [n1, n2], and changed true from n2. Without n2, the list
            /// [n1] is neither stored nor sent.
            /// </summary>
            internal static void Link(RuleDefinition owner, object value)
            {
                var args = value as PayloadEventArgs;

                var scope = (args.GetPayload() as object[])[0] as LinkedNode;
                // The source is cast to RequirementNode here, so it must be one when this runs.
                IDictionary<LinkedNode, IEnumerable<Component2>> reachable =
                    scope.GetReachabilityMap((RequirementNode)owner.GetSource());

                var linked = new List<LinkedNode>();
                var components = new LinkedList<Component2>();
                bool changed = false;
                foreach (KeyValuePair<LinkedNode, IEnumerable<Component2>> entry in reachable)
                {
                    if (entry.Key.MeetsRequirements(((TrackerBase)((ViewMediator<ViewNavigator>)owner.GetContext()).GetName()).Context(), new ShortcutKey[0]))
                    {
                        // Counts the added components as the difference in list size, since
                        // entry.Value is only enumerated, not counted.
                        var added = components.Count;
                        foreach (var component in entry.Value)
                        {
                            components.AddLast(component);
                        }
                        added = components.Count - added;
                        var hasModel = entry.Key.HasModelType();

                        // A node without a model type is kept even when it contributed no
                        // components.
                        if (0 < added || !hasModel)
                        {
                            linked.Add(entry.Key);
                            // Once true, changed stays true; the line is equivalent to changed |=
                            // !hasModel.
                            if (!changed) changed = !hasModel;
                        }
                    }
                }
                if (changed)
                {
                    // Overwrites the stored list for the source; SaveEntryAction reads this entry
                    // later.
                    owner.GetContext().GetName()[owner.GetSource()] = linked;
                    ((App.Actions.Context<ViewNavigator>)owner.GetContext()).b().A(new BatchItemRequest()
                    {
                        Items = Enumerables.i<Component2>(Enumerables.C<Component2>(components))
                        ,
                        State = owner.GetSource()
                    });
                }
            }

            /// <summary>
            /// Delegates to the static Link so that ResolveAction can reuse the same logic with
            /// rebuilt args.
            /// </summary>
            private sealed class LinkHandler
            {
                public RuleDefinition Owner;

                public void Apply(object u)
                {
                    LinkAction.Link(Owner, u);
                }
            }
        }

        /// <summary>
        /// Sends an ItemUpdateRequest carrying the Unit from slot 0, with the source as State,
        /// through b().A on the context cast to App.Actions.Context&lt;ViewNavigator&gt;.
        /// </summary>
        internal sealed class CreateNodeAction : ObjectActionRule
        {
            public CreateNodeAction(RuleDefinition owner) : base(new CreateNodeHandler { Owner = owner }.Apply) { }
            private sealed class CreateNodeHandler
            {
                public RuleDefinition Owner;

                public void Apply(object u)
                {
                    var args = u as PayloadEventArgs;

                    var item = (args.GetPayload() as object[])[0] as Unit;
                    ((App.Actions.Context<ViewNavigator>)Owner.GetContext()).b().A(new ItemUpdateRequest() { Item = item, State = Owner.GetSource() });
                }
            }
        }

        /// <summary>
        /// Shows the item detail using the ItemMessage's own item and context rather than the
        /// owner's source. Under NameMatchFilter the two are equal.
        /// </summary>
        internal sealed class UpdateLinkAction : ObjectActionRule
        {
            public UpdateLinkAction(RuleDefinition owner) : base(new UpdateLinkHandler { Owner = owner }.Apply) { }
            private sealed class UpdateLinkHandler
            {
                public RuleDefinition Owner;

                public void Apply(object u)
                {
                    var message = (u as ComponentMessage).component as ItemMessage;
                    Owner.GetContext().ShowItemDetail(message.item, message.context);
                }
            }
        }

        /// <summary>
        /// Sends an ItemQueryRequest for the slot 0 Unit through b().A.
        /// </summary>
        internal sealed class SetNodeAction : ObjectActionRule
        {
            public SetNodeAction(RuleDefinition owner) : base(new SetNodeHandler { Owner = owner }.Apply) { }
            private sealed class SetNodeHandler
            {
                public RuleDefinition Owner;

                public void Apply(object u)
                {
                    // Slot 0 is the Unit, as in the Nj filters. State is the navigator context
                    // instead of the source.
                    var item = ((u as PayloadEventArgs).GetPayload() as object[])[0] as Unit;
                    ((App.Actions.Context<ViewNavigator>)Owner.GetContext()).b().A(new ItemQueryRequest() { Item = item, State = Owner.GetContext() });
                }
            }
        }

        /// <summary>
        /// Sends a ReleaseRequest for the TextEntry in slot 0. It belongs under
        /// AttributeTypeFilter's whenTrue branch, which guarantees that type.
        /// </summary>
        internal sealed class ApplyAction : ObjectActionRule
        {
            public ApplyAction(RuleDefinition owner) : base(new ApplyHandler { Owner = owner }.Apply) { }
            private sealed class ApplyHandler
            {
                public RuleDefinition Owner;

                public void Apply(object u)
                {
                    var args = u as PayloadEventArgs;
                    var entry = (args.GetPayload() as object[])[0] as TextEntry;

                    ((App.Actions.Context<ViewNavigator>)Owner.GetContext()).b().A(new ReleaseRequest()
                    {
                        Record = entry
                    });
                }
            }
        }

        /// <summary>
        /// Dispatches RewardResultData for the slot 0 Unit through the context's B(), the same
        /// object GetRoot returns, cast to Dispatcher.
        /// </summary>
        internal sealed class AddFormAction : ObjectActionRule
        {
            public AddFormAction(RuleDefinition owner) : base(new AddFormHandler { Owner = owner }.Apply) { }
            private sealed class AddFormHandler
            {
                public RuleDefinition Owner;

                public void Apply(object u)
                {
                    var args = u as PayloadEventArgs;
                    var item = (args.GetPayload() as object[])[0] as Unit;
                    ((Dispatcher)((App.Actions.Context<ViewNavigator>)Owner.GetContext()).B()).A(new RewardResultData() { rewardResult = item });
                }
            }
        }

        /// <summary>
        /// Dispatches a SceneRequest wrapping a PageWidget built from the source, the mediator's
        /// GetName(), the captured name and label, and the ItemMessage's item. The request also
        /// carries the source and a one-element array holding that item.
        /// </summary>
        internal sealed class AddHandlerAction : ObjectActionRule
        {
            public AddHandlerAction(RuleDefinition owner, string name, string label) : base(new AddHandlerHandler { Owner = owner, Name = name, Label = label }.Apply) { }
            private sealed class AddHandlerHandler
            {
                public RuleDefinition Owner;
                public string Name;
                public string Label;

                public void Apply(object u)
                {
                    var message = (u as ComponentMessage).component as ItemMessage;
                    ((Dispatcher)Owner.GetRoot()).A(
                        new SceneRequest(
                                new PageWidget(
                                    Owner.GetSource(),
                                    ((ViewMediator<ViewNavigator>)Owner.GetContext()).GetName(),
                                    Name,
                                    Label,
                                    message.item
                                    )
                                , Owner.GetSource(), new object[] { message.item })
                        );
                }
            }
        }

        /// <summary>
        /// Ignores u and dispatches a SceneRequest for a DataWidget built from the context, the
        /// mediator's GetName() and five message strings. Unlike the other widget actions, it
        /// passes the context rather than the source as the request's second argument, and null as
        /// the third.
        /// </summary>
        internal sealed class AddNodeAction : ObjectActionRule
        {
            public AddNodeAction(RuleDefinition owner) : base(new AddNodeHandler { Owner = owner }.Apply) { }
            private sealed class AddNodeHandler
            {
                public RuleDefinition Owner;

                public void Apply(object u)
                {
                    ((Dispatcher)Owner.GetRoot()).A(
                        new SceneRequest(new DataWidget(Owner.GetContext(), ((ViewMediator<ViewNavigator>)Owner.GetContext()).GetName(),
                            Text2.Messages2.gy(), Text2.Messages2.gZ(), Text2.Messages2.gz(),
                            Text2.Messages2.HA(), Text2.Messages2.Ha())
                        , Owner.GetContext(), null));
                }
            }
        }

        /// <summary>
        /// Dispatches a SceneRequest wrapping an ItemListWidget for the ItemMessage's item. The
        /// widget gets the context, where AddHandlerAction's PageWidget gets the source.
        /// </summary>
        internal sealed class AddNamedAction : ObjectActionRule
        {
            public AddNamedAction(RuleDefinition owner, string name, string label) : base(new AddNamedHandler { Owner = owner, Name = name, Label = label }.Apply) { }
            private sealed class AddNamedHandler
            {
                public RuleDefinition Owner;
                public string Name;
                public string Label;

                public void Apply(object u)
                {
                    var message = (u as ComponentMessage).component as ItemMessage;
                    ((Dispatcher)Owner.GetRoot()).A(
                        new SceneRequest(
                                new ItemListWidget(
                                    Owner.GetContext(),
                                    ((ViewMediator<ViewNavigator>)Owner.GetContext()).GetName(),
                                    Name,
                                    Label,
                                    message.item,
                                    null
                                    )
                                , Owner.GetSource(), new object[] { message.item })
                        );
                }
            }
        }

        internal sealed class AddNodeNamedAction : ObjectActionRule
        {
            public AddNodeNamedAction(RuleDefinition owner, string name, string label) : base(new AddNodeNamedHandler { Owner = owner, Name = name, Label = label }.Apply) { }
            private sealed class AddNodeNamedHandler
            {
                public RuleDefinition Owner;
                public string Name;
                public string Label;

                public void Apply(object u)
                {
                    // Reads the Unit from payload slot 0, whereas AddNamedAction takes the item
                    // from an ItemMessage.
                    var item = ((u as PayloadEventArgs).GetPayload() as object[])[0] as Unit;
                    ((Dispatcher)Owner.GetRoot()).A(
                        new SceneRequest(
                                new ItemListWidget(
                                    Owner.GetContext(),
                                    ((ViewMediator<ViewNavigator>)Owner.GetContext()).GetName(),
                                    Name,
                                    Label,
                                    item,
                                    null
                                    )
                                , Owner.GetSource(), new object[] { item })
                        );
                }
            }
        }

        /// <summary>
        /// Selects the batch units whose parent is EffectTable.mY through Enumerables.H and i into
        /// a List. It then sends a ReleaseAllRequest with them and the source as State.
        /// </summary>
        internal sealed class RemoveMatchesAction : ObjectActionRule
        {
            public RemoveMatchesAction(RuleDefinition owner) : base(new RemoveMatchesHandler { Owner = owner }.Apply) { }
            private sealed class RemoveMatchesHandler
            {
                public RuleDefinition Owner;

                public void Apply(object u)
                {
                    var message = (u as ComponentMessage).component as ItemBatchMessage;
                    ICollection<Unit> items = message.items;
                    List<Unit> pending = Enumerables.i<Unit>(Enumerables.H<Unit>(items, IsPending));
                    // No request is sent for an empty selection.
                    if (0 < pending.Count)
                        ((App.Actions.Context<ViewNavigator>)Owner.GetContext()).b().A(new ReleaseAllRequest() { Items = pending, State = Owner.GetSource() });
                }
                private static bool IsPending(Unit item)
                {
                    return EffectTable.mY == item.GetParent();
                }
            }
        }

        /// <summary>
        /// Hands the GroupAssigned message's Members and the source to SetViewData. Under
        /// TagMatchFilter the message's Tag has already been checked against the source.
        /// </summary>
        internal sealed class UpdateTextAction : ObjectActionRule
        {
            public UpdateTextAction(RuleDefinition owner) : base(new UpdateTextHandler { Owner = owner }.Apply) { }
            private sealed class UpdateTextHandler
            {
                public RuleDefinition Owner;

                public void Apply(object u)
                {
                    var message = (u as ComponentMessage).component as GroupAssigned;
                    Owner.GetContext().SetViewData(message.Members, Owner.GetSource());
                }
            }
        }

        /// <summary>
        /// Ignores u and dispatches a new SceneStateMarkerD through GetRoot.
        /// </summary>
        internal sealed class ClearAction : ObjectActionRule
        {
            public ClearAction(RuleDefinition owner) : base(new ClearHandler { Owner = owner }.Apply) { }
            private sealed class ClearHandler
            {
                public RuleDefinition Owner;

                public void Apply(object u)
                {
                    ((Dispatcher)Owner.GetRoot()).A(new SceneStateMarkerD());
                }
            }
        }

        /// <summary>
        /// Wraps the slot 0 Unit in a NodeHolder and dispatches it through GetRoot.
        /// </summary>
        internal sealed class AddGvAction : ObjectActionRule
        {
            public AddGvAction(RuleDefinition owner) : base(new AddGvHandler { Owner = owner }.Apply) { }
            private sealed class AddGvHandler
            {
                public RuleDefinition Owner;

                public void Apply(object u)
                {
                    // Slot 0 is the Unit, as in SetNodeAction.
                    var item = ((u as PayloadEventArgs).GetPayload() as object[])[0] as Unit;
                    ((Dispatcher)Owner.GetRoot()).A(new NodeHolder() { node = item });
                }
            }
        }

        /// <summary>
        /// Ignores u and pops the navigator's view for the source.
        /// </summary>
        internal sealed class ResetAction : ObjectActionRule
        {
            public ResetAction(RuleDefinition owner) : base(new ResetHandler { Owner = owner }.Apply) { }
            private sealed class ResetHandler
            {
                public RuleDefinition Owner;

                public void Apply(object u)
                {
                    Owner.GetContext().PopView(Owner.GetSource());
                }
            }
        }

        /// <summary>
        /// Ignores u and clears the navigator's view stack for the source.
        /// </summary>
        internal sealed class ResetLinksAction : ObjectActionRule
        {
            public ResetLinksAction(RuleDefinition owner) : base(new ResetLinksHandler { Owner = owner }.Apply) { }
            private sealed class ResetLinksHandler
            {
                public RuleDefinition Owner;

                public void Apply(object u)
                {
                    Owner.GetContext().ClearViewStack(Owner.GetSource());
                }
            }
        }
    }
}
