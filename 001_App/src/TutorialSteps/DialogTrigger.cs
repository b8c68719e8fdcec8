/*
 * An IFeature that shows a RepositionWindowController until a reward for its component is claimed
 * or the chunk's group count reaches Limit2. The constructor resolves the component, chunk, linked
 * node and group from the tracker store. Resume, through StartDialog, creates the window, hooks
 * OnRewardClaimed and shows the window when CanShow holds. OnMessage then shows it on a later
 * TypesAdded and toggles its visibility when a child attaches to the group. An ItemWithTag for the
 * component closes the window and raises Finished, and Dispose only closes the window.
 */
using System;

namespace TutorialSteps
{
    class DialogTrigger : global::Features.IFeature, IDisposable
    {
        public event Action<global::Features.IFeature> Finished;
        readonly global::Models.Component2 component;
        readonly global::Handlers.LinkedNode linkedNode;
        readonly global::Views.ISession session;
        readonly Func<global::Views.ISession, global::Views.RepositionWindowController> createWindow;
        readonly global::Handlers.ChunkRef chunk;
        readonly global::Nodes.GroupRecord group;
        readonly string dialogKey = global::Text2.Messages2.VL();
        readonly uint componentId = 5408;
        readonly uint groupId = 1967;
        readonly uint chunkId = 5409;
        readonly uint linkedNodeId = 102;
        /// <summary>
        /// Claims counted during this run; a single claim is enough for IsFinished to return true.
        /// </summary>
        int claimCount;
        global::Views.RepositionWindowController window;
        public DialogTrigger(global::Views.ISession session, Func<global::Views.ISession, global::Views.RepositionWindowController> createWindow)
        {
            this.session = session;
            this.createWindow = createWindow;
            component = ((global::Handlers.EntityRegistry<global::Models.Component2>)((global::Configuration.TrackerBase)this.session.GetName()).Store().Section12()).Find(componentId);
            chunk = ((global::Configuration.TrackerBase)this.session.GetName()).Store().Section20().Find(chunkId);
            linkedNode = ((global::Configuration.TrackerBase)this.session.GetName()).Store().Section5().Find(linkedNodeId);
            group = ((global::Configuration.TrackerBase)this.session.GetName()).Store().Section19().Find(groupId);
        }
        public void StartDialog()
        {
            // The window comes from the injected factory, and OnMessage does nothing until
            // StartDialog has run at least once.
            window = createWindow.Invoke(session);
            window.AddTriggerHandler(OnRewardClaimed);
            if (CanShow())
            {
                window.Root();
            }
        }

        /// <summary>
        /// True while the step is not finished; FeatureHub uses this through IsPending to decide
        /// whether to keep the feature.
        /// </summary>
        public bool IsIdle()
        {
            return IsFinished() == false;
        }

        void global::Features.IFeature.Resume() { StartDialog(); }
        bool global::Features.IFeature.IsPending() { return IsIdle(); }

        public void OnMessage(global::App.Threading.IMessage message)
        {
            if (null == window)
                return;
            // A TypesAdded matters only while the window's View flag is false, so a window already
            // shown is not opened again.
            if (false == window.View && global::App.Actions.EventKey<global::Configuration.TypesAdded>.BCc == ((global::App.Threading.IMessage)message).GetKey())
            {
                if (CanShow())
                {
                    window.Root();
                    return;
                }
            }
            else if (global::App.Actions.EventKey<global::Archive.ItemWithTagMessage>.BCc == ((global::App.Threading.IMessage)message).GetKey())
            {
                var tagged = message as global::Archive.ItemWithTagMessage;
                // Reference comparison: only a bonus that is this same Component2 instance ends
                // the step.
                if (component == tagged.item.GetBonus())
                {
                    CloseWindow();
                    Finished.Invoke(this);
                    return;
                }
            }
            else if (global::App.Actions.EventKey<global::Configuration.ChildAttached>.BCc == ((global::App.Threading.IMessage)message).GetKey())
            {
                var attached = message as global::Configuration.ChildAttached;
                if (group == attached.Parent)
                {
                    // CanShow is recomputed, so the window hides once the step is finished or the
                    // requirements fail, and shows again when they pass.
                    window.SetVisible(CanShow());
                }
            }
        }

        #region IDisposable Members
        public void Dispose()
        {
            CloseWindow();
        }
        #endregion

        /// <summary>
        /// Each claim dispatches a RewardUpdateMessage of kind Tv. Reward is the result of
        /// Enumerables.c over the component's children, cast with as to Slot, so any other type
        /// gives null.
        /// </summary>
        void OnRewardClaimed()
        {
            claimCount++;
            ((global::Logging.Dispatcher)((global::App.Threading.IEntity)session).GetContext()).A(new global::App.Scenes.RewardUpdateMessage
                {
                    Kind = global::Game2.ButtonAction.Tv,
                    Reward = global::Algorithms.Enumerables.c<global::Sessions.RequirementNode>(component.Children()) as global::Models.Slot,
                    Arguments = new object[]
                    {
                        global::Algorithms.Enumerables.c<global::Handlers.LinkedNode>(component.Tags2()),
                        new[]{ component },
                    },
                });
            // After the first claim IsFinished is already true, so the window closes straight
            // away.
            if (IsFinished())
            {
                CloseWindow();
            }
        }
        bool IsFinished()
        {
            // For example, with a Limit2 of 3, a count of 3 finishes the step even with no claim,
            // while a count of 2 does not.
            var count = ((global::Configuration.TrackerBase)session.GetName()).Context().Buffers().GetGroupByKey(chunk, false).Count;
            return claimCount > 0 || false == (count < chunk.Limit2);
        }
        bool CanShow()
        {
            // Both checks must pass: the step is unfinished, and the linked node's requirements
            // are met against the tracker context with an empty shortcut-key array.
            return false == IsFinished() && linkedNode.MeetsRequirements(((global::Configuration.TrackerBase)session.GetName()).Context(), new global::Core.ShortcutKey[0]);
        }
        void CloseWindow()
        {
            // A second call finds window null and returns, so Dispose after completion does
            // nothing.
            if (null == window)
                return;
            window.Dispose();
            window = null;
        }
    }
}
