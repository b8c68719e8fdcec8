/*
 * Shows the offered items and rewards of one market offer, with the same load sequence as the
 * outer offer container. AssignFacade hides prefab instances and starts loading;
 * InitializeChildren and NotifyFinished both call UpdateRewards, and NotifyFinished completes
 * loading. SetOffer marks the view dirty only when the offer reference changes. UpdateRewards
 * passes the offer to custom-event buttons, calls RefreshRewards and writes the remaining-time,
 * spent and label placeholders straight into this dialogue's property bag. ReleaseChildren
 * destroys every spawned offered and reward object and empties both lookup maps.
 */
using UnityEngine;
using Life.Unity.Utility;
using Life.Unity.Unity;

public abstract partial class ApplicationViewMonoBehaviour : BaseMonoBehaviour
{
    public abstract partial class DialogueMarketOfferRewardsContainerBase : LifeViewMonoBehaviour.DialogueBase
    {
        public UIRepositionGrid RewardsGrid;
        public GameObject OfferedPrefab;
        public GameObject RewardPrefab;
        
        private Game2.Track offer;

        public override void AssignFacade(App.Actions.ContactPresenter definition)
        {
            HidePrefabInstances();
            
            base.AssignFacade(definition);

            RaiseLoadStarted();
            
            ProcessChildren();
        }

        public override void ReleaseChildren()
        {
            this.offer = null;
            
            foreach(var x in this.offeredObjects)
            {
                Destroy(x);
            }
            foreach(var x in this.rewardObjects)
            {
                Destroy(x);
            }
            this.offeredObjects.Clear();
            this.rewardObjects.Clear();
            this.offeredByKey.Clear();
            this.rewardByKey.Clear();
            
            base.ReleaseChildren();
        }
        
        public override void InitializeChildren()
        {            
            this.UpdateRewards();
            
            foreach(var x in this.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(true))
            {
                x.GetPreloader();
            }
            
            OnLoadFinishing();
            
            base.InitializeChildren();
        }
        
        protected override void NotifyFinished()
        {
            UpdateRewards();
            RaiseLoadCompleted();
            
            base.NotifyFinished();
        }
        
        internal void SetOffer(Game2.Track data)
        {
            // An enabled offer set again with the same reference does not mark this view dirty,
            // unlike in the outer container.
            if (this.offer != data)
            {
                dirty = true;
            }
            this.offer = data;
        }
        
        private void UpdateRewards()
        {
            // Only a non-null, disabled offer with no pending change is left as it is.
            if (!dirty && null != this.offer && !this.offer.Enabled)
            {
                return;
            }
            foreach (var x in this.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(true))
            {
                x.ObjectParameter = this.offer;
            }
            RefreshRewards();
            if (null != this.offer)
            {
                // The keys match the outer offer container, so labels read the same VK, acM and Gx
                // values in both.
                GetPropertyBag().SetValue(Text2.Messages2.VK(), Core.PlaceholderExtensions.ToPlaceholder(this.offer, GetRemainingSeconds));
                GetPropertyBag().SetValue(Text2.Messages2.acM(), (object)Algorithms.Enumerables.c<Handlers.CostedNode.CostSummary>(this.offer.GetNode().bindings).spent);
                GetPropertyBag().SetValue(Text2.Messages2.Gx(), Core.PlaceholderExtensions.ToPlaceholder(this.offer.Label, null));
            }
            dirty = false;
        }
    }
}
