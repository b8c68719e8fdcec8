/*
 * Routes component messages to a scene object manager by pairing type-testing guard nodes with
 * action rules. MessageHandler holds the target manager, and subclasses supply the root rule node
 * through GetOperation. Each filter accepts a TutorialSteps.ComponentMessage only when its
 * component is one specific request type, and the handler with the same prefix casts to that same
 * type and forwards its fields to one manager method. Every handler keeps the owning
 * MessageHandler and calls GetTarget when it handles a message, not when it is built, so SetTarget
 * must run before the first message arrives, and a later SetTarget redirects handlers that already
 * exist.
 */
using System;

namespace Game2
{
    public abstract class MessageHandler
    {
        /// <summary>
        /// Stays null until SetTarget is called; no handler checks it, so a message handled before
        /// then throws a NullReferenceException at the GetTarget() call site.
        /// </summary>
        private App.Views.SceneObjectManager _target = null;

        /// <summary>
        /// Subclasses build and return the rule tree, typically filters wrapping the handlers
        /// below, each handler given this instance as its owner.
        /// </summary>
        public abstract App.Threading.RuleNode<object> GetOperation();

        public App.Views.SceneObjectManager GetTarget()
        {
            return _target;
        }

        /// <summary>
        /// Overwrites the target without a null check; passing null makes every later handled
        /// message throw.
        /// </summary>
        public void SetTarget(App.Views.SceneObjectManager target)
        {
            _target = target;
        }

        /// <summary>
        /// Only subclasses can be created, and each starts with no target.
        /// </summary>
        protected MessageHandler()
        {
        }

        /// <summary>
        /// Passes IsMatch as the predicate to the ObjectGuard base together with the child node; it
        /// matches the component type that QueueMessageHandler casts to.
        /// </summary>
        public class QueueMessageFilter : Behaviors.ObjectGuard
        {
            public QueueMessageFilter(global::App.Threading.RuleNode<object> child) : base(IsMatch, child) { }
            private static Func<object, bool> _matchCache;

            /// <summary>
            /// A non-ComponentMessage fails the is test, and a ComponentMessage whose component is
            /// null also yields false, because is returns false for null; only a PlaceDataMessage
            /// component returns true.
            /// </summary>
            private static bool IsMatch(object o)
            {
                return o != null && o is TutorialSteps.ComponentMessage && (o as TutorialSteps.ComponentMessage).component is App.Views.PlaceDataMessage;
            }
        }

        /// <summary>
        /// Matches PageRequestMessage, the type PendingMessageHandler expects.
        /// </summary>
        public class PendingMessageFilter : Behaviors.ObjectGuard
        {
            public PendingMessageFilter(global::App.Threading.RuleNode<object> child) : base(IsMatch, child) { }
            private static Func<object, bool> _matchCache;

            private static bool IsMatch(object o)
            {
                return o != null && o is TutorialSteps.ComponentMessage && (o as TutorialSteps.ComponentMessage).component is App.Views.PageRequestMessage;
            }
        }

        /// <summary>
        /// Matches ViewRemoveRequest, the type OrderMessageHandler expects.
        /// </summary>
        public class OrderMessageFilter : Behaviors.ObjectGuard
        {
            public OrderMessageFilter(global::App.Threading.RuleNode<object> child) : base(IsMatch, child) { }
            private static Func<object, bool> _matchCache;

            private static bool IsMatch(object o)
            {
                return o != null && o is TutorialSteps.ComponentMessage && (o as TutorialSteps.ComponentMessage).component is App.Views.ViewRemoveRequest;
            }
        }

        /// <summary>
        /// Matches ViewPresentationRequest, the type ObjectMessageHandler expects.
        /// </summary>
        public class ObjectMessageFilter : Behaviors.ObjectGuard
        {
            public ObjectMessageFilter(global::App.Threading.RuleNode<object> child) : base(IsMatch, child) { }
            private static Func<object, bool> _matchCache;

            private static bool IsMatch(object o)
            {
                return o != null && o is TutorialSteps.ComponentMessage && (o as TutorialSteps.ComponentMessage).component is App.Views.ViewPresentationRequest;
            }
        }

        /// <summary>
        /// Matches ViewAttachRequest, the type NotifyMessageHandler expects.
        /// </summary>
        public class NotifyMessageFilter : Behaviors.ObjectGuard
        {
            public NotifyMessageFilter(global::App.Threading.RuleNode<object> child) : base(IsMatch, child) { }
            private static Func<object, bool> _matchCache;

            private static bool IsMatch(object o)
            {
                return o != null && o is TutorialSteps.ComponentMessage && (o as TutorialSteps.ComponentMessage).component is App.Views.ViewAttachRequest;
            }
        }

        /// <summary>
        /// The constructor creates a fresh context and hands its bound Handle method to the base,
        /// so each handler instance carries its own Owner reference.
        /// </summary>
        public sealed class QueueMessageHandler : Behaviors.ObjectActionRule
        {
            public QueueMessageHandler(MessageHandler owner) : base(new QueueMessageContext { Owner = owner }.Handle) { }
            private sealed class QueueMessageContext
            {
                public MessageHandler Owner;

                public QueueMessageContext()
                {
                }

                public void Handle(object o)
                {
                    // Both as casts assume the matching filter ran first; with any other input,
                    // executor or the message is null and the next line throws.
                    App.Views.PlaceDataMessage executor = (o as TutorialSteps.ComponentMessage).component as App.Views.PlaceDataMessage;
                    // Copies six fields of the message into PlaceWithData and supplies
                    // string.Empty for the last argument.
                    Owner.GetTarget().PlaceWithData(executor.Location, executor.Title, executor.Caption, executor.Offset, executor.DefaultOffset, executor.DataSet, string.Empty);
                }
            }
        }

        public sealed class PendingMessageHandler : Behaviors.ObjectActionRule
        {
            public PendingMessageHandler(MessageHandler owner) : base(new PendingMessageContext { Owner = owner }.Handle) { }
            private sealed class PendingMessageContext
            {
                public MessageHandler Owner;

                public PendingMessageContext()
                {
                }

                public void Handle(object o)
                {
                    App.Views.PageRequestMessage executor = (o as TutorialSteps.ComponentMessage).component as App.Views.PageRequestMessage;
                    // Removes the entry identified by both the message's Location and Label.
                    Owner.GetTarget().RemoveEntry(executor.Location, executor.Label);
                }
            }
        }

        public sealed class OrderMessageHandler : Behaviors.ObjectActionRule
        {
            public OrderMessageHandler(MessageHandler owner) : base(new OrderMessageContext { Owner = owner }.Handle) { }
            private sealed class OrderMessageContext
            {
                public MessageHandler Owner;

                public OrderMessageContext()
                {
                }

                public void Handle(object o)
                {
                    App.Views.ViewRemoveRequest executor = (o as TutorialSteps.ComponentMessage).component as App.Views.ViewRemoveRequest;
                    // Removes every entry registered under the request's ViewKind.
                    Owner.GetTarget().RemoveAllForOwner(executor.ViewKind);
                }
            }
        }

        /// <summary>
        /// Unlike the other handlers, it also captures a view name at construction, and it expects
        /// a Configuration.ReferenceAdded component, which none of the filters in this class test
        /// for.
        /// </summary>
        public sealed class ViewDataHandler : Behaviors.ObjectActionRule
        {
            public ViewDataHandler(MessageHandler owner, string viewName) : base(new ViewDataContext { Owner = owner, viewName = viewName }.Handle) { }
            private sealed class ViewDataContext
            {
                public MessageHandler Owner;

                public string viewName;

                public ViewDataContext()
                {
                }

                public void Handle(object o)
                {
                    Configuration.ReferenceAdded executor = (o as TutorialSteps.ComponentMessage).component as Configuration.ReferenceAdded;
                    // Builds a one-entry data set that carries the message's References under the
                    // key from Text2.Messages2.ia().
                    Life.Unity.Model.ViewCustomDataSet viewCustomDataSet = new Life.Unity.Model.ViewCustomDataSet();
                    viewCustomDataSet.Add(Text2.Messages2.ia(), executor.References);
                    // Places the view named by viewName against executor.Target, with
                    // ClientConfig.Zero and DirectionOffsets.UpBack as fixed arguments instead of
                    // values from the message.
                    Owner.GetTarget().PlaceWithTarget(executor.Target, viewCustomDataSet, viewName, Text2.Messages2.iL(), Common2.ClientConfig.Zero, App.Views.DirectionOffsets.UpBack);
                }
            }
        }

        /// <summary>
        /// Expects a Hud.ScreenRequest component; no filter in this class tests for that type.
        /// </summary>
        public sealed class DataMessageHandler : Behaviors.ObjectActionRule
        {
            public DataMessageHandler(MessageHandler owner) : base(new DataMessageContext { Owner = owner }.Handle) { }
            private sealed class DataMessageContext
            {
                public MessageHandler Owner;

                public DataMessageContext()
                {
                }

                public void Handle(object o)
                {
                    Hud.ScreenRequest executor = (o as TutorialSteps.ComponentMessage).component as Hud.ScreenRequest;
                    // Forwards the request's Level and Target to UpdateView.
                    Owner.GetTarget().UpdateView(executor.Level, executor.Target);
                }
            }
        }

        public sealed class ObjectMessageHandler : Behaviors.ObjectActionRule
        {
            public ObjectMessageHandler(MessageHandler owner) : base(new ObjectMessageContext { Owner = owner }.Handle) { }
            private sealed class ObjectMessageContext
            {
                public MessageHandler Owner;

                public ObjectMessageContext()
                {
                }

                public void Handle(object o)
                {
                    App.Views.ViewPresentationRequest executor = (o as TutorialSteps.ComponentMessage).component as App.Views.ViewPresentationRequest;
                    // Forwards the request's position, offset, prefab path and both data objects
                    // to PlaceAtWithData unchanged.
                    Owner.GetTarget().PlaceAtWithData(executor.Position, executor.Offset, executor.PrefabPath, executor.CustomData, executor.LegacyData);
                }
            }
        }

        public sealed class NotifyMessageHandler : Behaviors.ObjectActionRule
        {
            public NotifyMessageHandler(MessageHandler owner) : base(new NotifyMessageContext { Owner = owner }.Handle) { }
            private sealed class NotifyMessageContext
            {
                public MessageHandler Owner;

                public NotifyMessageContext()
                {
                }

                public void Handle(object o)
                {
                    App.Views.ViewAttachRequest executor = (o as TutorialSteps.ComponentMessage).component as App.Views.ViewAttachRequest;
                    // Forwards the request's own fields to PlaceWithTarget and adds one fixed
                    // string from Text2.Messages2.aDj() as the fourth argument.
                    Owner.GetTarget().PlaceWithTarget(executor.TargetKind, executor.CustomData, executor.PrefabPath, Text2.Messages2.aDj(), executor.Position, executor.Offset);
                }
            }
        }
    }
}
