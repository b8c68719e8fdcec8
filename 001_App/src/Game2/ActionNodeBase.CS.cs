/*
 * Defines an abstract rule-tree node and the guards and actions nested inside it, all of which
 * read three values held by the node: a subject entity, a blackboard record and a context effect.
 * Each nested class builds a small state object that holds the owner and any constructor argument,
 * and passes that object's Evaluate or Execute method as a delegate to the ObjectGuard or
 * ObjectActionRule base. Guards compare a field of the incoming ComponentMessage's component with
 * the owner's blackboard or context. Actions build a message and post it to the dispatcher reached
 * through the subject. Because the delegates call the owner's getters each time they run, they see
 * whatever was last passed to the setters, not the values present when BuildChildren ran.
 */
namespace Game2
{
    /// <summary>
    /// Subclasses supply the rule tree through BuildChildren, and every nested rule they create
    /// shares this instance's subject, blackboard and context.
    /// </summary>
    public abstract class ActionNodeBase
    {
        private App.Views.EntityRef subject;

        private Nodes.TimedRecord blackboard;

        private Nodes.ProducerEffect context;

        /// <summary>
        /// Builds the tree of nested guards and actions that this node runs against incoming
        /// messages.
        /// </summary>
        public abstract App.Threading.RuleNode<object> BuildChildren();

        public App.Views.EntityRef GetSubject()
        {
            return this.subject;
        }

        public void SetSubject(App.Views.EntityRef o)
        {
            this.subject = o;
        }

        public Nodes.TimedRecord GetBlackboard()
        {
            return this.blackboard;
        }

        public void SetBlackboard(Nodes.TimedRecord o)
        {
            this.blackboard = o;
        }

        public Nodes.ProducerEffect GetContext()
        {
            return this.context;
        }

        public void SetContext(Nodes.ProducerEffect o)
        {
            this.context = o;
        }

        protected ActionNodeBase()
        {
        }

        public sealed class KindMatchCondition : Behaviors.ObjectGuard
        {
            /// <summary>
            /// The base class takes only a delegate, so the owner is captured in a KindMatchState
            /// instance whose Evaluate method becomes the guard.
            /// </summary>
            public KindMatchCondition(ActionNodeBase owner, global::App.Threading.RuleNode<object> child) : base(new KindMatchState { Owner = owner }.Evaluate, child) { }
            private sealed class KindMatchState
            {
                public ActionNodeBase Owner;

                public bool Evaluate(object o)
                {
                    // Expects a ComponentMessage whose component is a Configuration.ElementStyled;
                    // for any other message one of the 'as' casts yields null and the dereference
                    // below throws instead of returning false.
                    Configuration.ElementStyled styled = ((o as TutorialSteps.ComponentMessage).component as Configuration.ElementStyled);

                    // Both operands are cast to Sessions.MessageBase, so the comparison uses the
                    // == operator visible for that type.
                    return (Sessions.MessageBase)styled.Element == (Sessions.MessageBase)this.Owner.GetBlackboard();
                }
            }
        }

        public sealed class ValueMatchCondition : Behaviors.ObjectGuard
        {
            public ValueMatchCondition(ActionNodeBase owner, Core.Quality expected, global::App.Threading.RuleNode<object> child) : base(new ValueMatchState { Owner = owner, Expected = expected }.Evaluate, child) { }
            private sealed class ValueMatchState
            {
                public ActionNodeBase Owner;
                public Core.Quality Expected;

                public bool Evaluate(object o)
                {
                    // Ignores the message and passes only when the blackboard's kind equals the
                    // Quality given at construction.
                    return this.Expected == this.Owner.GetBlackboard().GetKind();
                }
            }
        }

        public sealed class NameNotEmptyCondition : Behaviors.ObjectGuard
        {
            public NameNotEmptyCondition(ActionNodeBase owner, global::App.Threading.RuleNode<object> child) : base(new NameNotEmptyState { Owner = owner }.Evaluate, child) { }
            private sealed class NameNotEmptyState
            {
                public ActionNodeBase Owner;

                public bool Evaluate(object o)
                {
                    // True only when Title is neither null nor the empty string.
                    return false == string.IsNullOrEmpty(this.Owner.GetBlackboard().GetContainer().Title);
                }
            }
        }

        public class TypeMatchCondition : Behaviors.ObjectGuard
        {
            public TypeMatchCondition(ActionNodeBase owner, global::App.Threading.RuleNode<object> child) : base(new TypeMatchState { Owner = owner }.Evaluate, child) { }
            private sealed class TypeMatchState
            {
                public ActionNodeBase Owner;

                public bool Evaluate(object o)
                {
                    // Passes when the owner's context is the Location carried by an
                    // App.Views.ViewReadyMessage component, again compared through the
                    // Sessions.MessageBase operator.
                    return (Sessions.MessageBase)this.Owner.GetContext() == (Sessions.MessageBase)((o as TutorialSteps.ComponentMessage).component as App.Views.ViewReadyMessage).Location;
                }
            }
        }

        public sealed class FlagMatchCondition : Behaviors.ObjectGuard
        {
            public FlagMatchCondition(ActionNodeBase owner, global::App.Threading.RuleNode<object> child) : base(new FlagMatchState { Owner = owner }.Evaluate, child) { }
            private sealed class FlagMatchState
            {
                public ActionNodeBase Owner;

                public bool Evaluate(object o)
                {
                    // Passes when the blackboard is the Target of a Configuration.ReferenceAdded
                    // component; other component types give null and throw here.
                    return (Sessions.MessageBase)this.Owner.GetBlackboard() == (Sessions.MessageBase)((o as TutorialSteps.ComponentMessage).component as Configuration.ReferenceAdded).Target;
                }
            }
        }

        public sealed class ApplyValueAction : Behaviors.ObjectActionRule
        {
            public ApplyValueAction(ActionNodeBase owner) : base(new ApplyValueState { Owner = owner }.Execute) { }
            private sealed class ApplyValueState
            {
                public ActionNodeBase Owner;

                public void Execute(object o)
                {
                    // Removes the blackboard record from the subject entity; the incoming message
                    // is not used.
                    this.Owner.GetSubject().RemoveNode(this.Owner.GetBlackboard());
                }
            }
        }

        public sealed class SendNamedMessageAction : Behaviors.ObjectActionRule
        {
            public SendNamedMessageAction(ActionNodeBase owner, string name) : base(new SendNamedMessageState { Owner = owner, Name = name }.Execute) { }
            private sealed class SendNamedMessageState
            {
                public ActionNodeBase Owner;
                public string Name;

                /// <summary>
                /// Obtains the dispatcher by casting the subject to
                /// App.Actions.Context&lt;EntityRef&gt;, then posts a NamedMessage built from the
                /// context and the name stored at construction.
                /// </summary>
                public void Execute(object o)
                {
                    ((Logging.Dispatcher)((App.Actions.Context<App.Views.EntityRef>)this.Owner.GetSubject()).B()).A(new App.Views.NamedMessage(this.Owner.GetContext(), this.Name));
                }
            }
        }

        public sealed class SendSignalAction : Behaviors.ObjectActionRule
        {
            public SendSignalAction(ActionNodeBase owner) : base(new SendSignalState { Owner = owner }.Execute) { }
            private sealed class SendSignalState
            {
                public ActionNodeBase Owner;

                /// <summary>
                /// Same dispatch path as the named-message action, but it posts a SignalMessage
                /// that carries only the context.
                /// </summary>
                public void Execute(object o)
                {
                    ((Logging.Dispatcher)((App.Actions.Context<App.Views.EntityRef>)this.Owner.GetSubject()).B()).A(new App.Views.SignalMessage(this.Owner.GetContext()));
                }
            }
        }

        public sealed class SendDataMessageAction : Behaviors.ObjectActionRule
        {
            public SendDataMessageAction(ActionNodeBase owner, string title) : base(new SendDataMessageState { Owner = owner, Title = title }.Execute) { }
            private sealed class SendDataMessageState
            {
                public ActionNodeBase Owner;
                public string Title;

                /// <summary>
                /// Posts a PlaceDataMessage whose Location is read from the context when the action
                /// runs and whose Title is fixed at construction.
                /// </summary>
                public void Execute(object o)
                {
                    ((Logging.Dispatcher)((App.Actions.Context<App.Views.EntityRef>)this.Owner.GetSubject()).B()).A(new App.Views.PlaceDataMessage()
                        {
                            Location = this.Owner.GetContext(),
                            Title = this.Title
                        });
                }
            }
        }

        public sealed class SendStatusMessageAction : Behaviors.ObjectActionRule
        {
            public SendStatusMessageAction(ActionNodeBase owner) : base(new SendStatusMessageState { Owner = owner }.Execute) { }
            private sealed class SendStatusMessageState
            {
                public ActionNodeBase Owner;

                /// <summary>
                /// Posts a PageRequestMessage for the current context and sets no other field.
                /// </summary>
                public void Execute(object o)
                {
                    ((Logging.Dispatcher)((App.Actions.Context<App.Views.EntityRef>)this.Owner.GetSubject()).B()).A(new App.Views.PageRequestMessage()
                        {
                            Location = this.Owner.GetContext()
                        });
                }
            }
        }

        public sealed class ConditionalSendAction : Behaviors.ObjectActionRule
        {
            public ConditionalSendAction(ActionNodeBase owner, string prefabPath) : base(new ConditionalSendState { Owner = owner, PrefabPath = prefabPath }.Execute) { }
            private sealed class ConditionalSendState
            {
                public ActionNodeBase Owner;
                public string PrefabPath;

                public void Execute(object o)
                {
                    // Checks that the subject's collection holds the context before fetching, so
                    // an unknown context sends nothing instead of failing in Fetch.
                    if (this.Owner.GetSubject().GetName().Context().Contains(this.Owner.GetContext()))
                    {
                        // The fetched body supplies the position at which the prefab given at
                        // construction is requested.
                        ButterflyBody body = this.Owner.GetSubject().GetName().Context().Fetch(this.Owner.GetContext());

                        ((Logging.Dispatcher)((App.Actions.Context<App.Views.EntityRef>)this.Owner.GetSubject()).B()).A(new App.Views.ViewPresentationRequest()
                            {
                                Position = body.A(),
                                PrefabPath = this.PrefabPath
                            });
                    }
                }
            }
        }

        public sealed class SendTextMessageAction : Behaviors.ObjectActionRule
        {
            public SendTextMessageAction(ActionNodeBase owner, string tag) : base(new SendTextMessageState { Owner = owner, Tag = tag }.Execute) { }
            private sealed class SendTextMessageState
            {
                public ActionNodeBase Owner;
                public string Tag;

                /// <summary>
                /// Posts a Hud.ResponseData whose Origin is the blackboard and whose Tag was fixed
                /// at construction.
                /// </summary>
                public void Execute(object o)
                {
                    ((Logging.Dispatcher)((App.Actions.Context<App.Views.EntityRef>)this.Owner.GetSubject()).B()).A(new Hud.ResponseData()
                        {
                            Origin = this.Owner.GetBlackboard(),
                            Tag = this.Tag
                        });
                }
            }
        }

        public sealed class SendCustomDataAction : Behaviors.ObjectActionRule
        {
            public SendCustomDataAction(ActionNodeBase owner, string prefabPath) : base(new SendCustomDataState { Owner = owner, PrefabPath = prefabPath }.Execute) { }
            private sealed class SendCustomDataState
            {
                public ActionNodeBase Owner;
                public string PrefabPath;

                public void Execute(object o)
                {
                    // Expects the message's component to be a Configuration.ReferenceAdded, whose
                    // References are sent on as custom data.
                    Configuration.ReferenceAdded added = ((o as TutorialSteps.ComponentMessage).component as Configuration.ReferenceAdded);
                    Life.Unity.Model.ViewCustomDataSet data = new Life.Unity.Model.ViewCustomDataSet();

                    // The key for the references is the string returned by Text2.Messages2.ia().
                    data.Add(Text2.Messages2.ia(), added.References);

                    // Unlike ConditionalSendAction, this calls Fetch without a Contains check, so
                    // the context has to be present in the subject's collection already.
                    ButterflyBody body = this.Owner.GetSubject().GetName().Context().Fetch(this.Owner.GetContext());

                    ((Logging.Dispatcher)((App.Actions.Context<App.Views.EntityRef>)this.Owner.GetSubject()).B()).A(new App.Views.ViewPresentationRequest()
                        {
                            Position = body.A(),
                            PrefabPath = this.PrefabPath,
                            CustomData = data
                        });
                }
            }
        }
    }
}
