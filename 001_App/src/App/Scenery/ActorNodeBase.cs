/*
 * Keeps one WindowController context that each nested guard and action reads through GetContext
 * when its lambda runs, not when the node is built. A subclass overrides BuildNodes to wire these
 * nodes together with itself as owner. The guards test the tracked MapItems, whether GetName() is
 * null, or the kind of message. The actions send BasicRequest objects with a PauseEvent or
 * ResumeEvent through b(), set visibility, or call Context2. SetContext must run before a built
 * tree is evaluated, since a null context makes each lambda throw NullReferenceException.
 */
using System;
using System.Collections.Generic;

namespace App.Scenery
{
    public abstract class ActorNodeBase : global::Game2.RuleBase
    {
        /// <summary>
        /// Read on every run, so a later SetContext changes what trees that are already built act
        /// on.
        /// </summary>
        private global::App.Scenes.WindowController context;

        public abstract global::App.Threading.RuleNode<object> BuildNodes();

        public global::App.Scenes.WindowController GetContext()
        {
            return this.context;
        }


        public void SetContext(global::App.Scenes.WindowController value)
        {
            this.context = value;
        }


        /// <summary>
        /// The cast throws InvalidCastException if the stored controller is not a
        /// Context&lt;WindowController&gt;.
        /// </summary>
        public global::App.Threading.IEntityContext BuildResult()
        {
            return ((global::App.Actions.Context<global::App.Scenes.WindowController>)this.GetContext()).B();
        }
        public override global::App.Threading.IEntityContext A() { return this.BuildResult(); }

        /// <summary>
        /// Passes only when the tracked MapItem list is non-empty and its first item's CanFitShape
        /// accepts the archive's Root(); the list is fetched again on every run.
        /// </summary>
        internal class InventoryCheckNode : global::Behaviors.ObjectGuard
        {
            public InventoryCheckNode(ActorNodeBase owner, global::App.Threading.RuleNode<object> child)
                : base(message =>
                {
                    IList<global::Nodes.MapItem> items = ((global::App.Actions.Context<global::App.Scenes.WindowController>)owner.GetContext()).a().A<global::Archive.TrackedItems>().Fetch<global::Nodes.MapItem>();

                    // With no MapItems the guard fails without calling Root(); with three, only
                    // items[0] affects the result.
                    if (0 < items.Count)
                    {
                        global::Nodes.MapItem first = items[0];
                        global::AnimationData.SecondaryItem root = ((global::App.Actions.Context<global::App.Scenes.WindowController>)owner.GetContext()).a().A<global::Archive.TrackedItems>().Root();
                        return first.CanFitShape(root);
                    }
                    else
                    {
                        return false;
                    }
                }, child)
            {
            }
        }

        internal class InverterNode : global::Behaviors.ObjectGuard
        {
            /// <summary>
            /// Passes only while GetName() returns null; any non-null value blocks the child.
            /// </summary>
            public InverterNode(ActorNodeBase owner, global::App.Threading.RuleNode<object> child)
                : base(message => null == owner.GetContext().GetName(), child)
            {
            }
        }


        internal class ConditionalNode : global::Behaviors.ObjectConditional
        {
            /// <summary>
            /// GetTag() is read on each run to choose between whenTrue and whenFalse, so the branch
            /// can switch without rebuilding the tree.
            /// </summary>
            public ConditionalNode(ActorNodeBase owner, global::App.Threading.RuleNode<object> whenTrue, global::App.Threading.RuleNode<object> whenFalse)
                : base(message => owner.GetContext().GetTag(), whenTrue, whenFalse)
            {
            }
        }

        internal class UnitRefGuard : global::Behaviors.ObjectGuard
        {
            /// <summary>
            /// A null message fails the first is test.
            /// </summary>
            public UnitRefGuard(global::App.Threading.RuleNode<object> child)
                : base(message => message is global::TutorialSteps.ComponentMessage && (message as global::TutorialSteps.ComponentMessage).component is global::App.Views.UnitRefHolder, child)
            {
            }
        }

        internal sealed class GatherItemNode : global::Behaviors.ObjectActionRule
        {
            public GatherItemNode(ActorNodeBase owner)
                : base(message =>
                {
                    IList<global::Handlers.QuantifiedNode> items = ((global::App.Actions.Context<global::App.Scenes.WindowController>)owner.GetContext()).a().A<global::Archive.TrackedItems>().Fetch<global::Handlers.QuantifiedNode>();

                    // With an empty list nothing is sent; otherwise only items[0] goes out as
                    // Source, once per run, with a new PauseEvent.
                    if (0 < items.Count)
                    {
                        ((global::App.Actions.Context<global::App.Scenes.WindowController>)owner.GetContext()).b().A((global::App.Threading.IRequest)new global::Commands.BasicRequest()
                        {
                            Source = items[0],
                            Context = new global::Sessions.PauseEvent()
                        });
                    }
                })
            {
            }
        }

        internal sealed class FlagSetNode : global::Behaviors.ObjectActionRule
        {
            /// <summary>
            /// visible is fixed per instance; WanderSequence builds one with false and one with
            /// true.
            /// </summary>
            public FlagSetNode(ActorNodeBase owner, bool visible)
                : base(message => owner.GetContext().SetVisible(visible))
            {
            }
        }

        internal sealed class ClearTargetNode : global::Behaviors.ObjectActionRule
        {
            public ClearTargetNode(ActorNodeBase owner)
                : base(message =>
                {
                    // Requires a ComponentMessage whose component is an AppearanceApplied; its
                    // Element is cast to QuantifiedNode for Context2.
                    global::Archive.AppearanceApplied applied = (message as global::TutorialSteps.ComponentMessage).component as global::Archive.AppearanceApplied;
                    owner.GetContext().Context2((global::Handlers.QuantifiedNode)applied.Element);
                })
            {
            }
        }

        internal sealed class DropItemNode : global::Behaviors.ObjectActionRule
        {
            public DropItemNode(ActorNodeBase owner)
                : base(message =>
                {
                    // item is kept before Context2 receives null, so the ResumeEvent request
                    // carries the node GetName() returned; a null GetName() sends nothing.
                    if (null != owner.GetContext().GetName())
                    {
                        global::Handlers.QuantifiedNode item = owner.GetContext().GetName();
                        owner.GetContext().Context2((global::Handlers.QuantifiedNode)null);
                        ((global::App.Actions.Context<global::App.Scenes.WindowController>)owner.GetContext()).b().A((global::App.Threading.IRequest)new global::Commands.BasicRequest()
                        {
                            Source = item,
                            Context = new global::Sessions.ResumeEvent()
                        });
                    }
                })
            {
            }
        }
    }
}
