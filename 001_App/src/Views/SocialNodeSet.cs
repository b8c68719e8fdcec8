/*
 * Builds an entity handler tree whose top selector tries the status, condition, mode,
 * request-and-owner, release and KxItemFilter branches in that order. In the KxItemFilter branch,
 * ConversationStartHandler or ConversationEndHandler builds a fresh per-actor tree, either
 * SocialSequence or ConversationSequence. The handler configures that tree from the owner entity
 * and sends it, together with the MapItem, in a UnitQueueHolder through the entity's B()
 * dispatcher. Both sequences share one layout: a KyFilter branch split by the EffectTable values
 * my, mx and mw, a JpFilter branch of SkillHandler then RoutineHandler, and ActorTreeHandler as
 * the last choice.
 */
namespace Views
{
    public class SocialNodeSet : global::TutorialSteps.EntityHandlerBase
    {
        /// <summary>
        /// Branch order sets priority: a message that passes StatusFilter and succeeds there never
        /// reaches the conversation handlers in the KxItemFilter branch.
        /// </summary>
        public override global::App.Threading.RuleNode<object> BuildHandler()
        {
            // Used only by LayoutHandler, which runs after the conversation selector in the
            // KxItemFilter sequence.
            global::Game2.ButtonAction[] actions = new global::Game2.ButtonAction[]
            {
                global::Game2.ButtonAction.TradeClick,
                global::Game2.ButtonAction.TY,
                global::Game2.ButtonAction.TZ
            };

            // ResetEventHandler takes true under StatusFilter and false under ModeFilter. In the
            // KxItemFilter group, AnimatorFilter wraps ConversationEndHandler under SlotFilter(1)
            // and then ConversationStartHandler. A second ConversationEndHandler is that selector's
            // fallback, and LayoutHandler follows in the sequence.
            return new global::Behaviors.ObjectSelector(
                new global::TutorialSteps.EntityHandlerBase.StatusFilter(
                    new global::Behaviors.ObjectSequence(
                        new global::TutorialSteps.EntityHandlerBase.ResetEventHandler(true, this),
                        new global::Game2.PredicateSet.ScriptGsHandler(this)
                    )
                ),
                new global::TutorialSteps.EntityHandlerBase.ConditionFilter(
                    new global::Behaviors.ObjectSequence(
                        new global::TutorialSteps.EntityHandlerBase.ResumeHandler(this),
                        new global::TutorialSteps.EntityHandlerBase.SpawnHandler(this)
                    )
                ),
                new global::TutorialSteps.EntityHandlerBase.ModeFilter(
                    new global::Behaviors.ObjectSequence(
                        new global::Game2.PredicateSet.ScriptHandler(this),
                        new global::TutorialSteps.EntityHandlerBase.ResumeHandler(this),
                        new global::TutorialSteps.EntityHandlerBase.ResetEventHandler(false, this)
                    )
                ),
                new global::TutorialSteps.EntityHandlerBase.RequestFilter(
                    new global::TutorialSteps.EntityHandlerBase.OwnerFilter(this,
                        new global::Behaviors.ObjectSequence(
                            new global::TutorialSteps.EntityHandlerBase.ResumeHandler(this),
                            new global::TutorialSteps.EntityHandlerBase.HitHandler(this),
                            new global::TutorialSteps.EntityHandlerBase.CreateHandler(this)
                        )
                    )
                ),
                new global::TutorialSteps.EntityHandlerBase.ReleaseFilter(
                    new global::TutorialSteps.EntityHandlerBase.StateHandler(this)
                ),
                new global::Game2.PredicateSet.KxItemFilter(
                    new global::Behaviors.ObjectSequence(
                        new global::Behaviors.ObjectSelector(new global::TutorialSteps.EntityHandlerBase.AnimatorFilter(new global::Behaviors.ObjectSelector(new global::TutorialSteps.EntityHandlerBase.SlotFilter(1, new SocialNodeSet.ConversationEndHandler(this)), new ConversationStartHandler(this))), new SocialNodeSet.ConversationEndHandler(this)),
                        new global::TutorialSteps.EntityHandlerBase.LayoutHandler(this, actions)
                    )
                ));
        }


        public sealed class ConversationStartHandler : global::Behaviors.ObjectActionRule
        {
            public ConversationStartHandler(global::TutorialSteps.EntityHandlerBase owner)
                : base(message =>
                {
                    // Both casts use as, so an entity that is not a MapItem leaves item null, and
                    // that null still reaches SetActor and the holder's unit.
                    global::TutorialSteps.EntityMessage entityMessage = message as global::TutorialSteps.EntityMessage;
                    global::Nodes.MapItem item = entityMessage.entity as global::Nodes.MapItem;

                    // A new SocialSequence is made per run and receives all five setters before
                    // BuildHandler is called in the holder's initializer, so each dispatched tree
                    // belongs to a single message.
                    SocialSequence sequence = new SocialSequence();
                    // The route uses GetName() through the ViewMediator<ScreenController> cast,
                    // while SetActorData below calls GetName() on the entity without a cast.
                    sequence.SetRoute(((global::Nodes.ViewMediator<global::App.Views.ScreenController>)owner.GetEntity()).GetName());
                    // b() and B() are two separate calls on the same Context<ScreenController>
                    // cast; B() is also the dispatcher the holder is sent through below.
                    sequence.SetLink(((global::App.Actions.Context<global::App.Views.ScreenController>)owner.GetEntity()).b());
                    sequence.SetContext(((global::App.Actions.Context<global::App.Views.ScreenController>)owner.GetEntity()).B());
                    sequence.SetActor(item);
                    sequence.SetActorData(owner.GetEntity().GetName());

                    ((global::Logging.Dispatcher)((global::App.Actions.Context<global::App.Views.ScreenController>)owner.GetEntity()).B()).A((global::App.Threading.IMessage)new global::App.Views.UnitQueueHolder()
                    {
                        // queue receives the root returned by BuildHandler, so the holder carries
                        // a built tree rather than the sequence object.
                        unit = item,
                        queue = sequence.BuildHandler()
                    });
                })
            {
            }
        }

        /// <summary>
        /// Runs the same steps as ConversationStartHandler but builds a ConversationSequence; the
        /// KxItemFilter group creates two separate instances of it.
        /// </summary>
        public sealed class ConversationEndHandler : global::Behaviors.ObjectActionRule
        {
            public ConversationEndHandler(global::TutorialSteps.EntityHandlerBase owner)
                : base(message =>
                {
                    global::TutorialSteps.EntityMessage entityMessage = message as global::TutorialSteps.EntityMessage;
                    // As in the start handler, item is null when the entity is not a MapItem.
                    global::Nodes.MapItem item = entityMessage.entity as global::Nodes.MapItem;

                    // The setters run in the same order as in the start handler, so both sequences
                    // receive the route, link, context, actor and actor data in the same way.
                    ConversationSequence sequence = new ConversationSequence();
                    sequence.SetRoute(((global::Nodes.ViewMediator<global::App.Views.ScreenController>)owner.GetEntity()).GetName());
                    sequence.SetLink(((global::App.Actions.Context<global::App.Views.ScreenController>)owner.GetEntity()).b());
                    sequence.SetContext(((global::App.Actions.Context<global::App.Views.ScreenController>)owner.GetEntity()).B());
                    sequence.SetActor(item);
                    sequence.SetActorData(owner.GetEntity().GetName());

                    ((global::Logging.Dispatcher)((global::App.Actions.Context<global::App.Views.ScreenController>)owner.GetEntity()).B()).A((global::App.Threading.IMessage)new global::App.Views.UnitQueueHolder()
                    {
                        unit = item,
                        queue = sequence.BuildHandler()
                    });
                })
            {
            }
        }

    }


    /// <summary>
    /// Per-actor tree sent by ConversationStartHandler.
    /// </summary>
    internal class SocialSequence : global::TutorialSteps.ActorStateBase
    {
        public override global::App.Threading.RuleNode<object> BuildHandler()
        {
            // Inside KyFilter the TargetCheckFilter branches for my, mx and mw are tried in that
            // order. The my branch runs PropsEventHandler, SkillHandler and MoveHandler in
            // sequence. The mx branch spawns with abs and abT. The mw branch spawns with uU and uu
            // when TagFilter passes for the one-element array holding ut(), and otherwise with ic
            // and iD.
            return new global::Behaviors.ObjectSelector(new global::Game2.PredicateSet.KyFilter(
                    new global::Behaviors.ObjectSelector(
                        new TargetCheckFilter(this, global::Archive.EffectTable.my,
                            new global::Behaviors.ObjectSequence(
                                new PropsEventHandler(this),
                                new global::TutorialSteps.ActorStateBase.SkillHandler(this),
                                new global::TutorialSteps.ActorStateBase.MoveHandler(this)
                            )
                        ),
                        new TargetCheckFilter(this, global::Archive.EffectTable.mx, new ActorSpawner(this, Text2.Messages2.abs(), Text2.Messages2.abT())),
                        new TargetCheckFilter(this, global::Archive.EffectTable.mw,
                            new global::Behaviors.ObjectSelector(
                                new TagFilter(this, new[] { Text2.Messages2.ut() }, new ActorSpawner(this, Text2.Messages2.uU(), Text2.Messages2.uu())),
                                new ActorSpawner(this, Text2.Messages2.ic(), Text2.Messages2.iD())
                            )
                        )
                    )
                ),
                new global::Game2.PredicateSet.JpFilter(
                    new global::Behaviors.ObjectSequence(
                        new global::TutorialSteps.ActorStateBase.SkillHandler(this),
                        new global::TutorialSteps.EntityHandlerBase.RoutineHandler(this))
                ),
                new global::TutorialSteps.ActorStateBase.ActorTreeHandler(this)
            );
        }
    }


    /// <summary>
    /// Per-actor tree sent by ConversationEndHandler.
    /// </summary>
    internal class ConversationSequence : global::TutorialSteps.ActorStateBase
    {
        public override global::App.Threading.RuleNode<object> BuildHandler()
        {
            // Matches SocialSequence except that the my branch ends with RoutineHandler instead of
            // MoveHandler, and the untagged mw spawner takes uU with iD rather than ic with iD.
            return new global::Behaviors.ObjectSelector(new global::Game2.PredicateSet.KyFilter(
                    new global::Behaviors.ObjectSelector(
                        new TargetCheckFilter(this, global::Archive.EffectTable.my,
                            new global::Behaviors.ObjectSequence(
                                new PropsEventHandler(this),
                                new global::TutorialSteps.ActorStateBase.SkillHandler(this),
                                new global::TutorialSteps.EntityHandlerBase.RoutineHandler(this)
                            )
                        ),
                        new TargetCheckFilter(this, global::Archive.EffectTable.mx, new ActorSpawner(this, Text2.Messages2.abs(), Text2.Messages2.abT())),
                        new TargetCheckFilter(this, global::Archive.EffectTable.mw,
                            new global::Behaviors.ObjectSelector(
                                new TagFilter(this, new[] { Text2.Messages2.ut() }, new ActorSpawner(this, Text2.Messages2.uU(), Text2.Messages2.uu())),
                                new ActorSpawner(this, Text2.Messages2.uU(), Text2.Messages2.iD())
                            )
                        )
                    )
                ),
                new global::Game2.PredicateSet.JpFilter(
                    new global::Behaviors.ObjectSequence(
                        new global::TutorialSteps.ActorStateBase.SkillHandler(this),
                        new global::TutorialSteps.EntityHandlerBase.RoutineHandler(this))
                ),
                new global::TutorialSteps.ActorStateBase.ActorTreeHandler(this)
            );
        }
    }

}
