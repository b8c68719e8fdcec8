/*
 * An IFeature that waits for an ItemWithTagMessage whose bonus links to a target node with Id
 * equal to itemId. It then sends a CheckItemCommand for that id with AutoRelease off, marks itself
 * completed and raises Finished. It stays pending until then; Resume and Dispose do nothing.
 */
using System;

namespace TutorialSteps
{
    class OwnershipTrigger : global::Features.IFeature, IDisposable
    {
        public event Action<global::Features.IFeature> Finished;
        bool completed;
        readonly global::Views.ISession session;
        readonly uint itemId;
        public OwnershipTrigger(global::Views.ISession session, uint itemId)
        {
            this.session = session;
            this.itemId = itemId;
        }
        public void Resume()
        {
        }
        public bool IsPending()
        {
            return completed == false;
        }
        public void OnMessage(global::App.Threading.IMessage message)
        {
            if (((global::App.Threading.IMessage)message).GetKey() != global::App.Actions.EventKey<global::Archive.ItemWithTagMessage>.BCc)
                return;
            var tagged = message as global::Archive.ItemWithTagMessage;
            // The lambdas test each linked node's Targets() for a node whose Id equals itemId.
            if (global::Algorithms.Enumerables.a(((global::Sessions.RequirementNode)tagged.item.GetBonus()).GetLinkedNodes(), link => global::Algorithms.Enumerables.a(link.Targets(), node => node.Id == itemId)))
            {
                ((global::App.Threading.IEntity)session).GetTransform().A(new global::Commands.CheckItemCommand
                {
                    Id = itemId,
                    AutoRelease = false,
                });
                completed = true;
                Finished(this);
            }
        }
        #region IDisposable Members
        public void Dispose()
        {
        }
        #endregion
    }
}
