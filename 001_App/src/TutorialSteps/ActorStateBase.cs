/*
 * Base for tutorial rules tied to one actor. It holds the actor map item, its unit data, a route
 * presenter, an entity context and a command link. Nested guard and action nodes read these
 * through their owner when they run, not when they are built, so the setters must be called before
 * any nested rule fires. Guards pass a matcher and a child node to their base. Action rules pass a
 * callback that sends a request through the context (cast to Logging.Dispatcher) or through the
 * link.
 */
using System;
using α = object;

namespace TutorialSteps
{
  public abstract class ActorStateBase : Game2.RuleBase
  {
    private Nodes.MapItem actor;
    private Nodes.Unit actorData;
    private App.Actions.ContactPresenter route;
    private App.Threading.IEntityContext context;
    private Logging.Command link;

    public abstract App.Threading.RuleNode<α> BuildHandler();

    public Nodes.MapItem GetActor() {return actor;}

    public void SetActor(Nodes.MapItem o) {actor = o;}

    public Nodes.Unit GetActorData() {return actorData;}

    public void SetActorData(Nodes.Unit o) {actorData = o;}

    public App.Actions.ContactPresenter GetRoute() {return route;}

    public void SetRoute(App.Actions.ContactPresenter o) {route = o;}

    public App.Threading.IEntityContext GetContext() {return context;}
    /// <summary>
    /// Exposes the entity context as A; RoutineHandler casts the result of A to a dispatcher.
    /// </summary>
    public override App.Threading.IEntityContext A() {return GetContext();}

    public void SetContext(App.Threading.IEntityContext o) {context = o;}

    public Logging.Command GetLink() {return link;}

    public void SetLink(Logging.Command o) {link = o;}

    protected ActorStateBase() {}

    public sealed class ActorTreeHandler : Behaviors.ObjectGuard
    {
      /// <summary>
      /// Builds a fixed tree. An HhFilter wraps a HandlerFilter for messages about this actor.
      /// Inside it, a selector holds one HhCodeFilter keyed on ButtonAction.TY, whose sequence runs
      /// SkillHandler and then RoutineHandler.
      /// </summary>
      public ActorTreeHandler(ActorStateBase o) : base(new Game2.PredicateSet.HhFilter(new ActorStateBase.HandlerFilter(o, new Behaviors.ObjectSelector(new App.Threading.RuleNode<α>[] {new Game2.PredicateSet.HhCodeFilter(Game2.ButtonAction.TY, new Behaviors.ObjectSequence(new App.Threading.RuleNode<α>[] {new SkillHandler(o), new EntityHandlerBase.RoutineHandler(o)}))})))) {}
    }

    public sealed class TargetCheckFilter : Behaviors.ObjectGuard
    {
      public TargetCheckFilter(ActorStateBase owner, Archive.EffectTable expected, global::App.Threading.RuleNode<object> child) : base(new TargetChecker { owner = owner, expected = expected }.Matches, child) { }
      private sealed class TargetChecker
      {
        public ActorStateBase owner;
        public Archive.EffectTable expected;
        /// <summary>
        /// Each evaluation first passes an item update request for the actor data to the link, then
        /// compares the data's parent with the expected table using ==.
        /// </summary>
        public bool Matches(α o) { owner.GetLink().A(new Commands.ItemUpdateRequest {Item=owner.GetActorData()}); return expected == owner.GetActorData().GetParent(); }
      }
    }

    public sealed class HandlerFilter : Behaviors.ObjectGuard
    {
      public HandlerFilter(ActorStateBase owner, global::App.Threading.RuleNode<object> child) : base(new HandlerMatcher { owner = owner }.Matches, child) { }
      private sealed class HandlerMatcher
      {
        public ActorStateBase owner;
        /// <summary>
        /// Expects a ComponentMessage whose component is a Hud.EventPayload. If the payload value
        /// is not a Nodes.Unit it becomes null, and then only a null actor data can match.
        /// </summary>
        public bool Matches(α o) { return (Sessions.MessageBase)owner.GetActorData()==(Sessions.MessageBase)(((o as ComponentMessage).component as Hud.EventPayload).Value as Nodes.Unit); }
      }
    }

    public sealed class TagFilter : Behaviors.ObjectGuard
    {
      public TagFilter(ActorStateBase owner, System.String[] tags, global::App.Threading.RuleNode<object> child) : base(new TagMatcher { owner = owner, tags = tags }.Matches, child) { }
      private sealed class TagMatcher
      {
        public ActorStateBase owner;
        public System.String[] tags;
        /// <summary>
        /// Passes the actor's bindings and MatchesItem to Algorithms.Enumerables.a. A nested
        /// matcher object holds each cost summary so that the tag check can reach it.
        /// </summary>
        public bool Matches(α o) { var p = Algorithms.Enumerables.a<Handlers.CostedNode.CostSummary>(owner.GetActorData().bindings, this.MatchesItem); return p; }
        /// <summary>
        /// A summary qualifies only if IsOverspent is true; only then are the tags handed over with
        /// MatchesTag.
        /// </summary>
        public bool MatchesItem(Handlers.CostedNode.CostSummary o) { var p = new TagItemMatcher(); p.parent=this; p.item=o; return p.item.IsOverspent() && Algorithms.Enumerables.a<System.String>(tags, p.MatchesTag); }

        private sealed class TagItemMatcher
        {
          public TagMatcher parent;
          public Handlers.CostedNode.CostSummary item;
          /// <summary>
          /// Compares the tag with the summary node's DisplayName using string equality, so the
          /// case must match exactly.
          /// </summary>
          public bool MatchesTag(System.String o) { return o == this.item.GetNode().DisplayName; }
        }
      }
    }

    public sealed class PropsEventHandler : Behaviors.ObjectActionRule
    {
      public PropsEventHandler(ActorStateBase owner) : base(new PropsSender { owner = owner }.Send) { }
      private sealed class PropsSender
      {
        public ActorStateBase owner;
        /// <summary>
        /// Expects an ActionEvent. It maps source to location, amount to count, maxAmount to step
        /// and kind to flags, with the actor data as the request source.
        /// </summary>
        public void Send(α o) { ActionEvent p = o as ActionEvent; owner.GetLink().A(new Messages.PlaceManyRequest {source=owner.GetActorData(), location=p.source, count=p.amount, step=p.maxAmount, flags=p.kind}); }
      }
    }

    public sealed class ActorSpawner : Behaviors.ObjectActionRule
    {
      public ActorSpawner(ActorStateBase owner, System.String name, System.String tag) : base(new ActorSpawnSender { owner = owner, name = name, tag = tag }.Spawn) { }
      private sealed class ActorSpawnSender
      {
        public ActorStateBase owner;
        public System.String name;
        public System.String tag;
        /// <summary>
        /// Ignores the incoming message and sends a scene request for an item list widget built
        /// from the actor data, route, name and tag. The actor data is passed to the widget twice.
        /// </summary>
        public void Spawn(α o) { ((Logging.Dispatcher)owner.GetContext()).A(new Hud.SceneRequest(new AnimationData.ItemListWidget(owner.GetActorData(), owner.GetRoute(), name, tag, owner.GetActorData(), null), owner.GetActorData(), null)); }
      }
    }

    public sealed class MoveHandler : Behaviors.ObjectActionRule
    {
      public MoveHandler(ActorStateBase owner) : base(new MoveSender { owner = owner }.Send) { }
      private sealed class MoveSender
      {
        public ActorStateBase owner;
        /// <summary>
        /// Sends the actor data in a NodeHolder, the component type that
        /// EntityHandlerBase.ConditionFilter and SpawnHandler work on.
        /// </summary>
        public void Send(α o) { ((Logging.Dispatcher)owner.GetContext()).A(new App.Views.NodeHolder {node=owner.GetActorData()}); }
      }
    }

    public sealed class SkillHandler : Behaviors.ObjectActionRule
    {
      public SkillHandler(ActorStateBase owner) : base(new SkillSender { owner = owner }.Send) { }
      private sealed class SkillSender
      {
        public ActorStateBase owner;
        /// <summary>
        /// Sends the actor map item, not its unit data, in a UnitRefHolder.
        /// </summary>
        public void Send(α o) { ((Logging.Dispatcher)owner.GetContext()).A(new App.Views.UnitRefHolder {unit=owner.GetActor()}); }
      }
    }
  }
}
