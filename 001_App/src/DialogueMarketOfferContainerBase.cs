/*
 * Shows one market offer: its reward containers, its charge item containers, one of three status
 * objects and placeholder values for labels. SetOffer stores the offer, passes it to every
 * custom-event button and sets the dirty flag. UpdateOfferObjects then rebuilds everything, once
 * from InitializeChildren and again from NotifyFinished. An update is skipped only when nothing is
 * dirty and the stored offer exists but is disabled, so a null or enabled offer is redrawn each
 * time. Child containers get the facade directly when one is set and are otherwise added to the
 * child dialogue list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Life.Unity.Utility;
using Life.Unity.Unity;

public abstract partial class ApplicationViewMonoBehaviour : BaseMonoBehaviour
{
	public abstract class DialogueMarketOfferContainerBase : LifeViewMonoBehaviour.DialogueBase
	{
		public ApplicationViewMonoBehaviour.DialogueMarketOfferRewardsContainerBase[] RewardContainers;
		
		public LifeViewMonoBehaviour.DialogueGenericOfferItemsContainerBase[] ChargeOfferItemsContainers;
		
		public GameObject Unselected;
		public GameObject OfferOKObject;
		public GameObject OfferNoChargeBalanceObject;
		public GameObject OfferPendingObject;

        /// <summary>
        /// Objects destroyed and forgotten by ReleaseChildren.
        /// </summary>
        private List<GameObject> spawnedObjects = new List<GameObject>();

        private Dictionary<Handlers.CostedNode, GameObject> chargeObjects = new Dictionary<Handlers.CostedNode, GameObject>();
        
        private Game2.Track offer;
        
        /// <summary>
        /// Starts true so the first update always runs.
        /// </summary>
        private bool dirty = true;

        public override void AssignFacade(App.Actions.ContactPresenter definition)
        {
            base.AssignFacade(definition);

            // Loading is marked started here; RaiseLoadCompleted comes from NotifyFinished after
            // the offer objects have been updated.
            RaiseLoadStarted();

            ProcessChildren();
        }

        public override void ReleaseChildren()
        {
            this.offer = null;
            
            // Reward containers clear their own objects before this dialogue's base release runs.
            foreach(var x in RewardContainers)
            {
                x.ReleaseChildren();
            }
            foreach(var x in this.spawnedObjects)
            {
                Destroy(x);
            }
            this.spawnedObjects.Clear();
            this.chargeObjects.Clear();
            
            base.ReleaseChildren();
        }

        public override void InitializeChildren()
        {            
            this.UpdateOfferObjects();
            
            foreach(var x in this.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(true))
            {
                x.GetPreloader();
            }
            
            OnLoadFinishing();
            
            base.InitializeChildren();
        }

        protected override void NotifyFinished()
        {
            UpdateOfferObjects();
            RaiseLoadCompleted();
            
            base.NotifyFinished();
        }
        
        internal void SetOffer(Game2.Track data)
        {
            // A different offer reference, or any enabled offer, marks the view for redraw.
            if (this.offer != data)
            {
                dirty = true;
            }
            else if (null != data && data.Enabled )
            {
                dirty = true;
            }
            else if(null != this.offer && null != data && (object)this.offer.Entries != (object)data.Entries)
            {
                dirty = true;
            }
            // Buttons receive the new offer right away, even when the redraw waits for the next
            // update.
            foreach (var x in this.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(true))
            {
                x.ObjectParameter = data;
            }
            this.offer = data;
        }

        private void UpdateOfferObjects()
        {
            // Example: setting the same disabled offer twice leaves dirty false after the first
            // update, so the second update returns here; a null offer never returns here.
            if(!dirty && null != this.offer && !this.offer.Enabled)
            {
                return;
            }
            foreach (var x in this.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(true))
            {
                x.ObjectParameter = this.offer;
            }
            UpdateRewardContainers();
            UpdateChargeContainers();
            
            bool ok = false, nocharge = false, pending = false;

            if (this.offer != null)
            {
                // The offer is evaluated against the context's GetTotalBytes value: my sets ok, NA
                // sets pending, and any other result sets nocharge. With an offer exactly one flag
                // is true; without one all three stay false and only Unselected shows.
                var x = offer.EvaluateAt(((Configuration.TrackerBase)GetFacade()).Context().GetTotalBytes());
                ok = Archive.EffectTable.my == x;
                nocharge = Archive.EffectTable.my != x && Archive.EffectTable.NA != x;
                pending = Archive.EffectTable.NA == x;
            }

            // Each status object is optional and skipped when unassigned.
            if (null != this.Unselected)
                Unselected.SetActive(null == this.offer);
            if (null != OfferOKObject)
                OfferOKObject.SetActive(ok);
            if (null != OfferNoChargeBalanceObject)
                OfferNoChargeBalanceObject.SetActive(nocharge);
            if (null != OfferPendingObject)
                OfferPendingObject.SetActive(pending);

            if (null != this.offer)
            {
                var offerData = new Core.PropertyBag(new Core.PropertyBag[0]);
                // VK holds a placeholder built with GetRemainingSeconds as its function, not a
                // fixed number.
                offerData.SetValue(Text2.Messages2.VK(), Core.PlaceholderExtensions.ToPlaceholder(this.offer, GetRemainingSeconds));
                offerData.SetValue(Text2.Messages2.acM(), (object)Algorithms.Enumerables.c<Handlers.CostedNode.CostSummary>(this.offer.GetNode().bindings).spent);
                offerData.SetValue(Text2.Messages2.Gx(), Core.PlaceholderExtensions.ToPlaceholder(this.offer.Label, null));
                // The same bag is merged into this dialogue's properties and added as custom data
                // to every DialogueBase found beneath it.
                GetPropertyBag().MergeFrom(new Core.PropertyBag[] { offerData });
                foreach (var label in this.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueBase>(true))
                {
                    label.AddCustomData(offerData);
                }
            }
            dirty = false;
        }
        
        private void UpdateRewardContainers()
        {
            foreach (var offerContainer in RewardContainers)
            {
                offerContainer.SetOffer(this.offer);
                // Before a facade is assigned, containers are added to the child dialogue list;
                // afterwards they receive the facade at once.
                if (null == this.GetFacade())
                {
                    base.GetChildDialogues().Add(offerContainer);
                }
                else
                {
                    offerContainer.AssignFacade(GetFacade());
                }
            }
        }
        
        private void UpdateChargeContainers()
        {
            chargeObjects.Clear();
            foreach (var offerContainer in ChargeOfferItemsContainers)
            {
                // Without an offer or its Entries, both offer lists of the container are set to
                // null.
                if (this.offer != null && null != (object)this.offer.Entries)
                {
                    offerContainer.SetOffers(this.offer.Nodes);
                    offerContainer.SetFilteredOffers(this.offer.Nodes);
                }
                else
                {
                    offerContainer.SetOffers((IEnumerable<Nodes.Unit>) null);
                    offerContainer.SetFilteredOffers((IEnumerable<Nodes.Unit>) null);
                }
                
                if (null == this.GetFacade())
                {
                    base.GetChildDialogues().Add(offerContainer);
                }
                else
                {
                    offerContainer.AssignFacade(GetFacade());
                }
            }
        }
        
        private object GetRemainingSeconds(object source)
        {
            // StartTime minus the context value is taken as ticks: 30,000,000 ticks give 3
            // seconds, a start already passed gives a negative count, and the int cast drops
            // fractions.
            return (int)new TimeSpan((source as Game2.Track).StartTime - ((Configuration.TrackerBase)GetFacade()).Context().GetTotalBytes()).TotalSeconds;
        }
    }
}
