/*
 * Provides a base for rule trees tied to a PurchaseSession, plus the guard and action nodes such
 * trees are built from. A subclass builds its tree in BuildTree and passes itself to the nested
 * nodes. Those nodes capture that RuleBase and call GetOwner only when they run, so they use
 * whatever session SetOwner last stored. Guards cast the incoming message to DataEvent or
 * ComponentMessage and compare its payload with the session or an EffectTable. Actions either
 * update the session's items or pass a new request to an object reached from the session.
 */
namespace Features
{
    using System.Collections.Generic;
    using global::Algorithms;
    using global::Behaviors;
    using global::App.Threading;
    using global::TutorialSteps;
    using global::Archive;
    using global::Hud;
    using global::Nodes;
    using global::Models;
    using global::Handlers;
    using global::Sessions;
    using global::Commands;
    using global::Messages;
    using global::Logging;
    using global::AnimationData;

    public abstract class RuleBase
    {
        /// <summary>
        /// Null until SetOwner runs. CountFilter and every action dereference it, so messages must
        /// not reach those nodes before it is set.
        /// </summary>
        private PurchaseSession owner;

        [global::System.Runtime.CompilerServices.SpecialName]
        public abstract RuleNode<object> BuildTree();

        [global::System.Runtime.CompilerServices.SpecialName]
        public PurchaseSession GetOwner()
        {
            return owner;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetOwner(PurchaseSession session)
        {
            owner = session;
        }

        protected RuleBase()
        {
        }

        /// <summary>
        /// Passes when GetItems on the session returns at least one entry for the event's data. The
        /// message must be a DataEvent; otherwise the as-cast gives null and reading data throws.
        /// </summary>
        internal sealed class CountFilter : ObjectGuard
        {
            public CountFilter(RuleBase owner, RuleNode<object> child)
                : base(message => 0 < owner.GetOwner().GetItems((message as DataEvent).data).Count, child)
            {
            }
        }

        /// <summary>
        /// Passes when the batch's context is the very same object as the session (reference
        /// equality, not Equals). With no session set, only a null context matches.
        /// </summary>
        internal sealed class OwnerFilter : ObjectGuard
        {
            public OwnerFilter(RuleBase owner, RuleNode<object> child)
                : base(message => object.ReferenceEquals(((message as ComponentMessage).component as ItemBatchMessage).context, owner.GetOwner()), child)
            {
            }
        }

        /// <summary>
        /// Same reference test as OwnerFilter, applied to an EventPayload's Value.
        /// </summary>
        internal sealed class TypeFilter : ObjectGuard
        {
            public TypeFilter(RuleBase owner, RuleNode<object> child)
                : base(message => object.ReferenceEquals(((message as ComponentMessage).component as EventPayload).Value, owner.GetOwner()), child)
            {
            }
        }

        /// <summary>
        /// Ignores the session: compares the parent of the payload's first parameter, taken as a
        /// Unit, with the given EffectTable. Parameters must have at least one element.
        /// </summary>
        internal sealed class HolderFilter : ObjectGuard
        {
            public HolderFilter(EffectTable expectedKind, RuleNode<object> child)
                : base(message => expectedKind == (((message as ComponentMessage).component as EventPayload).Parameters[0] as Unit).GetParent(), child)
            {
            }
        }

        /// <summary>
        /// Takes the first element that Enumerables.H yields from the registry of the event
        /// entity's owner, with a lambda that requires the item to belong to that same entity and
        /// to list the session transform's parent among its children. If one exists, it goes out as
        /// an ItemRequest together with the session; otherwise no request is made.
        /// </summary>
        internal sealed class CreateItemAction : ObjectActionRule
        {
            public CreateItemAction(RuleBase owner)
                : base(message =>
                {
                    DataEvent source = message as DataEvent;
                    IEnumerator<Component2> enumerator = Enumerables.H(
                        ((EntityRegistry<Component2>)((global::Core.ModelEntity)source.data).GetOwner().Section12()).GetItem(),
                        item => (global::Core.ModelEntity)item.GetOwner() == (global::Core.ModelEntity)source.data
                                && item.Children().Contains((RequirementNode)owner.GetOwner().GetTransform().GetParent())).GetEnumerator();
                    if (enumerator.MoveNext())
                    {
                        ((global::App.Actions.Context<PurchaseSession>)owner.GetOwner()).b().A(new ItemRequest { Item = enumerator.Current, State = owner.GetOwner() });
                    }

                    enumerator.MoveNext();
                })
            {
            }
        }

        /// <summary>
        /// Reads the Unit from Parameters[0] and sends a QueryRequest that uses the session's
        /// transform as its scope. Unlike the batch actions, it needs an EventPayload.
        /// </summary>
        internal sealed class AssignItemAction : ObjectActionRule
        {
            public AssignItemAction(RuleBase owner)
                : base(message =>
                {
                    Unit unit = ((message as ComponentMessage).component as EventPayload).Parameters[0] as Unit;
                    ((global::App.Actions.Context<PurchaseSession>)owner.GetOwner()).b().A(new QueryRequest { Source = unit, Scope = owner.GetOwner().GetTransform() });
                })
            {
            }
        }

        /// <summary>
        /// Acts only on the batch's first unit, if there is one. It builds a PageWidget from the
        /// session, its name, both strings and that unit, then wraps it in a SceneRequest whose
        /// argument array also holds the unit. An empty batch sends nothing.
        /// </summary>
        internal sealed class AddChildAction : ObjectActionRule
        {
            public AddChildAction(RuleBase owner, string firstName, string secondName)
                : base(message =>
                {
                    IEnumerator<Unit> enumerator = ((IEnumerable<Unit>)((message as ComponentMessage).component as ItemBatchMessage).items).GetEnumerator();
                    if (enumerator.MoveNext())
                    {
                        Unit unit = enumerator.Current;
                        ((Dispatcher)((global::App.Actions.Context<PurchaseSession>)owner.GetOwner()).B()).A(
                            new SceneRequest(
                                new PageWidget(owner.GetOwner(), ((ViewMediator<PurchaseSession>)owner.GetOwner()).GetName(), firstName, secondName, unit),
                                owner.GetOwner(),
                                new object[] { unit }));
                    }

                    enumerator.MoveNext();
                })
            {
            }
        }

        /// <summary>
        /// Same flow as AddChildAction, except the ActionWidget gets null for its last two
        /// arguments and never receives the unit; the unit still travels in the SceneRequest's
        /// argument array.
        /// </summary>
        internal sealed class AddChildAltAction : ObjectActionRule
        {
            public AddChildAltAction(RuleBase owner, string firstName, string secondName)
                : base(message =>
                {
                    IEnumerator<Unit> enumerator = ((IEnumerable<Unit>)((message as ComponentMessage).component as ItemBatchMessage).items).GetEnumerator();
                    if (enumerator.MoveNext())
                    {
                        Unit unit = enumerator.Current;
                        ((Dispatcher)((global::App.Actions.Context<PurchaseSession>)owner.GetOwner()).B()).A(
                            new SceneRequest(
                                new ActionWidget(owner.GetOwner(), ((ViewMediator<PurchaseSession>)owner.GetOwner()).GetName(), firstName, secondName, null, null),
                                owner.GetOwner(),
                                new object[] { unit }));
                    }

                    enumerator.MoveNext();
                })
            {
            }
        }

        /// <summary>
        /// Same flow again, but the InfoWidget receives unit.GetBonus().GetOwner() instead of the
        /// unit itself.
        /// </summary>
        internal sealed class AddNamedAction : ObjectActionRule
        {
            public AddNamedAction(RuleBase owner, string firstName, string secondName)
                : base(message =>
                {
                    IEnumerator<Unit> enumerator = ((IEnumerable<Unit>)((message as ComponentMessage).component as ItemBatchMessage).items).GetEnumerator();
                    if (enumerator.MoveNext())
                    {
                        Unit unit = enumerator.Current;
                        ((Dispatcher)((global::App.Actions.Context<PurchaseSession>)owner.GetOwner()).B()).A(
                            new SceneRequest(
                                new InfoWidget(owner.GetOwner(), ((ViewMediator<PurchaseSession>)owner.GetOwner()).GetName(), firstName, secondName, unit.GetBonus().GetOwner()),
                                owner.GetOwner(),
                                new object[] { unit }));
                    }

                    enumerator.MoveNext();
                })
            {
            }
        }

        internal sealed class ClearAction : ObjectActionRule
        {
            public ClearAction(RuleBase owner)
                : base(message =>
                {
                    owner.GetOwner().GetName();
                })
            {
            }
        }

        /// <summary>
        /// Calls UpdateItems with a one-element array holding the first unit's bonus owner as a
        /// MapRegion; if that owner is not a MapRegion, the element is null. An empty batch leaves
        /// the session untouched.
        /// </summary>
        internal sealed class ToggleAction : ObjectActionRule
        {
            public ToggleAction(RuleBase owner, bool isEnabled)
                : base(message =>
                {
                    IEnumerator<Unit> enumerator = ((IEnumerable<Unit>)((message as ComponentMessage).component as ItemBatchMessage).items).GetEnumerator();
                    if (enumerator.MoveNext())
                    {
                        owner.GetOwner().UpdateItems(new MapRegion[] { enumerator.Current.GetBonus().GetOwner() as MapRegion }, isEnabled);
                    }
                })
            {
            }
        }

        /// <summary>
        /// Same update, but for the unit in an EventPayload's Parameters[0], so it suits payload
        /// branches rather than batch branches.
        /// </summary>
        internal sealed class ToggleOwnerAction : ObjectActionRule
        {
            public ToggleOwnerAction(RuleBase owner, bool isEnabled)
                : base(message =>
                {
                    EventPayload payload = (message as ComponentMessage).component as EventPayload;
                    owner.GetOwner().UpdateItems(new MapRegion[] { (payload.Parameters[0] as Unit).GetBonus().GetOwner() as MapRegion }, isEnabled);
                })
            {
            }
        }
    }
}
