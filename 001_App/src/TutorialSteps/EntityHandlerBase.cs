/*
 * Base for tutorial rules tied to one screen controller, with guard and action nodes for building
 * its rule tree. Most guards accept a non-null ComponentMessage by the runtime type of its
 * component. The actions cast that component back to the same type, so each action relies on
 * sitting under the matching filter: RequestFilter with HitHandler, CreateHandler or OwnerFilter;
 * ReleaseFilter with StateHandler; ConditionFilter with SpawnHandler. Under the wrong filter the
 * cast yields null. Several actions reach the rest of the program through the controller viewed as
 * an App.Actions.Context.
 */
using System;
using α = object;

namespace TutorialSteps
{
  public abstract class EntityHandlerBase : Game2.RuleBase
  {
    private App.Views.ScreenController entity;

    public abstract App.Threading.RuleNode<α> BuildHandler();

    public App.Views.ScreenController GetEntity() {return entity;}

    internal void SetEntity(App.Views.ScreenController o) {entity = o;}

    /// <summary>
    /// Casts the controller to Context of ScreenController and returns its B(). SetEntity must have
    /// run first, since this reads the stored controller.
    /// </summary>
    public App.Threading.IEntityContext GetDescriptor() {return ((App.Actions.Context<App.Views.ScreenController>) GetEntity()).B();}
    public override App.Threading.IEntityContext A() {return GetDescriptor();}

    protected EntityHandlerBase() {}

    /// <summary>
    /// Accepts only a ComponentMessage carrying an Archive.ItemMessage. The four filters below
    /// differ only in the component type they accept.
    /// </summary>
    public sealed class RequestFilter : Behaviors.ObjectGuard
    {
      public RequestFilter(global::App.Threading.RuleNode<object> child) : base(Matches, child) { }
      private static bool Matches(α o) { return o != null && o is ComponentMessage && (o as ComponentMessage).component is Archive.ItemMessage; }
    }

    public sealed class ReleaseFilter : Behaviors.ObjectGuard
    {
      public ReleaseFilter(global::App.Threading.RuleNode<object> child) : base(Matches, child) { }
      private static bool Matches(α o) { return o != null && o is ComponentMessage && (o as ComponentMessage).component is Archive.ItemRefreshed; }
    }

    public sealed class StatusFilter : Behaviors.ObjectGuard
    {
      public StatusFilter(global::App.Threading.RuleNode<object> child) : base(Matches, child) { }
      private static bool Matches(α o) { return o != null && o is ComponentMessage && (o as ComponentMessage).component is App.Views.SceneStateMarkerD; }
    }

    public sealed class ConditionFilter : Behaviors.ObjectGuard
    {
      public ConditionFilter(global::App.Threading.RuleNode<object> child) : base(Matches, child) { }
      private static bool Matches(α o) { return o != null && o is ComponentMessage && (o as ComponentMessage).component is App.Views.NodeHolder; }
    }

    public sealed class ModeFilter : Behaviors.ObjectGuard
    {
      public ModeFilter(global::App.Threading.RuleNode<object> child) : base(Matches, child) { }
      private static bool Matches(α o) { return o != null && o is ComponentMessage && (o as ComponentMessage).component is App.Views.SceneStateMarkerC; }
    }

    public sealed class AnimatorFilter : Behaviors.ObjectGuard
    {
      public AnimatorFilter(global::App.Threading.RuleNode<object> child) : base(Matches, child) { }
      /// <summary>
      /// Expects an EntityMessage with no null check, and casts the node to Core.ModelEntity. It
      /// passes when the category is jb, jA or jD.
      /// </summary>
      private static bool Matches(α o) { var p = o as EntityMessage; return ((Core.ModelEntity)p.entity.GetNode()).Category == Core.ShortcutKey.jb || ((Core.ModelEntity)p.entity.GetNode()).Category == Core.ShortcutKey.jA || ((Core.ModelEntity)p.entity.GetNode()).Category == Core.ShortcutKey.jD; }
    }

    public sealed class SlotFilter : Behaviors.ObjectGuard
    {
      public SlotFilter(System.Int32 slot, global::App.Threading.RuleNode<object> child) : base(new SlotMatcher { slot = slot }.Matches, child) { }
      private sealed class SlotMatcher
      {
        public System.Int32 slot;
        /// <summary>
        /// Passes when the entity node's Limit2 equals the slot; with slot 2, only nodes whose
        /// Limit2 is 2 go through.
        /// </summary>
        public bool Matches(α o) { return slot == (o as EntityMessage).entity.GetNode().Limit2; }
      }
    }

    public sealed class OwnerFilter : Behaviors.ObjectGuard
    {
      public OwnerFilter(EntityHandlerBase owner, global::App.Threading.RuleNode<object> child) : base(new OwnerMatcher { owner = owner }.Matches, child) { }
      private sealed class OwnerMatcher
      {
        public EntityHandlerBase owner;
        /// <summary>
        /// Both sides are typed as object, so == here compares references: the item message's
        /// context must be this very controller.
        /// </summary>
        public bool Matches(α o) { return (α)owner.GetEntity() == ((o as ComponentMessage).component as Archive.ItemMessage).context; }
      }
    }

    public sealed class ResetEventHandler : Behaviors.ObjectActionRule
    {
      public ResetEventHandler(System.Boolean flag, EntityHandlerBase entity) : base(new FlagSetter { flag = flag, entity = entity }.Apply) { }
      private sealed class FlagSetter
      {
        public System.Boolean flag;
        public EntityHandlerBase entity;
        /// <summary>
        /// Sets the controller's active state to the flag fixed at construction, whatever the
        /// message is.
        /// </summary>
        public void Apply(α o) { entity.GetEntity().SetActive(flag); }
      }
    }

    public sealed class SpawnHandler : Behaviors.ObjectActionRule
    {
      public SpawnHandler(EntityHandlerBase entity) : base(new SpawnSender { entity = entity }.Spawn) { }
      private sealed class SpawnSender
      {
        public EntityHandlerBase entity;
        /// <summary>
        /// Reads the NodeHolder component and passes an item update request, with that node and the
        /// controller as state, to A on the object b() returns.
        /// </summary>
        public void Spawn(α o) { var p = (o as ComponentMessage).component as App.Views.NodeHolder; ((App.Actions.Context<App.Views.ScreenController>) entity.GetEntity()).b().A(new Commands.ItemUpdateRequest {Item = p.node, State = entity.GetEntity()}); }
      }
    }

    public sealed class HitHandler : Behaviors.ObjectActionRule
    {
      public HitHandler(EntityHandlerBase entity) : base(new HitSender { entity = entity }.Hit) { }
      private sealed class HitSender
      {
        public EntityHandlerBase entity;
        /// <summary>
        /// Shows the item carried by the ItemMessage on the controller.
        /// </summary>
        public void Hit(α o) { var p = (o as ComponentMessage).component as Archive.ItemMessage; entity.GetEntity().ShowNode(p.item); }
      }
    }

    public sealed class CreateHandler : Behaviors.ObjectActionRule
    {
      public CreateHandler(EntityHandlerBase entity) : base(new CreateSender { entity = entity }.Create) { }
      private sealed class CreateSender
      {
        public EntityHandlerBase entity;
        /// <summary>
        /// Builds an assign request whose node is the owner of the item's bonus, taken as a
        /// Handlers.Block. If the owner is not a Block, the node is null.
        /// </summary>
        public void Create(α o) { var p = (o as ComponentMessage).component as Archive.ItemMessage; ((App.Actions.Context<App.Views.ScreenController>) entity.GetEntity()).b().A(new Messages.AssignRequest {node = p.item.GetBonus().GetOwner() as Handlers.Block, value = entity.GetEntity()}); }
      }
    }

    public sealed class RoutineHandler : Behaviors.ObjectActionRule
    {
      public RoutineHandler(Game2.RuleBase owner) : base(new RoutineSender { owner = owner }.Run) { }
      private sealed class RoutineSender
      {
        public Game2.RuleBase owner;
        /// <summary>
        /// Takes any RuleBase and sends a new SceneStateMarkerC, the component type ModeFilter
        /// matches, through the owner's A() cast to a dispatcher.
        /// </summary>
        public void Run(α o) { ((Logging.Dispatcher)owner.A()).A(new App.Views.SceneStateMarkerC()); }
      }
    }

    public sealed class StateHandler : Behaviors.ObjectActionRule
    {
      public StateHandler(EntityHandlerBase entity) : base(new StateSender { entity = entity }.ApplyState) { }
      private sealed class StateSender
      {
        public EntityHandlerBase entity;
        /// <summary>
        /// Passes the ItemRefreshed target to the controller's MoveItem.
        /// </summary>
        public void ApplyState(α o) { var p = (o as ComponentMessage).component as Archive.ItemRefreshed; entity.GetEntity().MoveItem(p.Target); }
      }
    }

    public sealed class ResumeHandler : Behaviors.ObjectActionRule
    {
      public ResumeHandler(EntityHandlerBase entity) : base(new ResumeSender { entity = entity }.Resume) { }
      private sealed class ResumeSender
      {
        public EntityHandlerBase entity;
        /// <summary>
        /// Only calls GetTag on the controller; the message is not read.
        /// </summary>
        public void Resume(α o) { entity.GetEntity().GetTag(); }
      }
    }

    public sealed class LayoutHandler : Behaviors.ObjectActionRule
    {
      public LayoutHandler(Game2.RuleBase owner, Game2.ButtonAction[] routes) : base(new LayoutSender { owner = owner, routes = routes }.Layout) { }
      private sealed class LayoutSender
      {
        public Game2.RuleBase owner;
        public Game2.ButtonAction[] routes;
        /// <summary>
        /// Sends two messages in order: a move tween with duration 0.3, then a route holder with
        /// the given routes. Both take the entity as a Nodes.MapItem, which is null if it is not
        /// one.
        /// </summary>
        public void Layout(α o) { var p = o as EntityMessage; ((Logging.Dispatcher)owner.A()).A(new App.Views.MoveTweenData {Target=p.entity as Nodes.MapItem, Duration=0.3f}); ((Logging.Dispatcher)owner.A()).A(new App.Views.UnitRouteHolder {unit=p.entity as Nodes.MapItem, routePoints=routes}); }
      }
    }
  }
}
