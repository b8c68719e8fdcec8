/*
 * Shows a shop category as a grid of offer items, reusing item objects drawn from tag-keyed pools.
 * Callers set categories and offers with Assign, the current category with Add2, highlights with
 * Remove2 and payment products with SetPaymentProducts. AssignFacade registers the pools and
 * builds a grid item for each offer of each pending category. NotifyFinished then shows the
 * current category's offers, scrolls to the first highlighted one and assigns the facade to icons
 * of newly added offers. Grid items stay cached by bonus across ReleaseChildren, while the
 * per-offer map is cleared and rebuilt.
 */
using Life.Unity.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{
    public abstract partial class DialogueShopCategoryBase : LifeViewMonoBehaviour.DialogueBase, App.Scenes.ICategoryProvider, App.Scenes.IDescriptorHandler
    {
        /// <summary>
        /// Parent of every grid item object; laid out again whenever offers are shown.
        /// </summary>
        public UIRepositionGrid OfferItemsGrid;

        /// <summary>
        /// Scroll view reset on release and when no highlighted offer is shown.
        /// </summary>
        public UIScrollView OfferItemsPanel;

        public int ThumbnailsLoadChunkSize;

        /// <summary>
        /// Limits which offers BuildGridItems marks active; zero or less marks none.
        /// </summary>
        public int ThumbnailsPreloadCount;

        /// <summary>
        /// Set by Add2; decides which offers ShowOffers displays and which count toward the preload
        /// flag.
        /// </summary>
        protected Handlers.LinkedNode CurrentCategory;

        /// <summary>
        /// Bonuses whose offers get the highlight state; null highlights none.
        /// </summary>
        protected ICollection<Models.Component2> HighlightedItems;

        /// <summary>
        /// Offers among these outside the current category are hidden by ShowOffers, which needs
        /// this set before it runs.
        /// </summary>
        protected ICollection<Nodes.Unit> AvailableOffers;

        /// <summary>
        /// While null, GetChildDialogues binds no payment products.
        /// </summary>
        protected IEnumerable<global::Core.TextEntry> PaymentProducts;

        [System.Reflection.Obfuscation(Exclude = true)]
        public abstract event EventHandler<EventArgs> OnCategoryChanged;

        public override void AssignFacade(App.Actions.ContactPresenter gameDataService)
        {
            // Content items and added offers are cleared first so a repeat assignment starts
            // fresh; pools are registered before BuildGridItems, which acquires objects from Pool
            // by tag.
            base.GetContentItems().Clear();
            this.addedOffers.Clear();
            base.AssignFacade(gameDataService);
            this.RegisterPrefabPools();
            this.BuildGridItems();
            this.GetChildDialogues();
        }

        public override void ReleaseChildren()
        {
            // Items are only deactivated and gridItemsByCategory is kept, so the next build can
            // reuse them by bonus; the per-offer map and offer tags are cleared.
            this.OfferItemsPanel.ResetPosition();
            foreach (KeyValuePair<Models.Component2, ApplicationViewMonoBehaviour.DialogueShopCategoryBase.GridItem> current in this.gridItemsByCategory)
            {
                UnityUIHelper.SetActiveSilent(current.Value.GetItemObject(), false);
            }
            base.ReleaseChildren();
            this.gridItemsByOffer.Clear();
            this.offerTags.Clear();
        }

        public virtual void Assign(ICollection<Handlers.LinkedNode> itemCategories, ICollection<Nodes.Unit> offerItemsToHighlight)
        {
            // ToList copies the categories, so later changes to the caller's collection leave
            // PendingTasks as it was.
            this.PendingTasks = itemCategories.ToList<Handlers.LinkedNode>();
            this.AvailableOffers = offerItemsToHighlight;
        }

        public virtual void Add2(Handlers.LinkedNode definition)
        {
            this.CurrentCategory = definition;
        }

        public void Remove2(ICollection<Models.Component2> identifiersToPreloadOfferItems)
        {
            this.HighlightedItems = identifiersToPreloadOfferItems;
        }

        public void SetPaymentProducts(IEnumerable<global::Core.TextEntry> positionedProductDefinitions)
        {
            this.PaymentProducts = positionedProductDefinitions;
            this.GetChildDialogues();
        }

        private void RegisterPrefabPools()
        {
            UIPrefab component = UnityComponentHelper.FindComponent<UIPrefab>(this.OfferItemsGrid, true);
            string[] tags = component.Tags;
            GameObject[] prefabs = component.Prefabs;
            // All prefabs are hidden so they serve only as templates.
            UnityUIHelper.HidePrefabs(prefabs);
            // Tags and prefabs are paired by position up to the shorter array: three tags with two
            // prefabs register two pools.
            for (int i = 0; i < Mathf.Min(tags.Length, prefabs.Length); i++)
            {
                ApplicationViewMonoBehaviour.DialogueShopCategoryBase.Pool.Register(prefabs[i], tags[i]);
            }
        }

        protected override void NotifyFinished()
        {
            // Offers are shown and payment products bound before the icon containers of offers in
            // addedOffers get the facade; the indexer below needs each of those offers in
            // gridItemsByOffer.
            base.NotifyFinished();
            this.ShowOffers(this.CurrentCategory);
            this.GetChildDialogues();
            foreach (Nodes.Unit current in this.addedOffers)
            {
                ApplicationViewMonoBehaviour.DialogueShopCategoryBase.GridItem gridItem = this.gridItemsByOffer[current];
                LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase[] array = UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>(gridItem.GetItemObject(), true);
                for (int i = 0; i < array.Length; i++)
                {
                    LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase dialogueDefinitionIconContainerBase = array[i];
                    dialogueDefinitionIconContainerBase.AssignFacade(this.GetFacade());
                }
            }
            // Clearing keeps those icons from being assigned again on the next finish.
            this.addedOffers.Clear();
        }

        protected void ShowOffers(Handlers.LinkedNode itemCategory)
        {
            ApplicationViewMonoBehaviour.DialogueShopCategoryBase.OfferScrollContext scrollContext = new ApplicationViewMonoBehaviour.DialogueShopCategoryBase.OfferScrollContext();
            scrollContext.scrollTo = null;
            // Offers and tags come from ComputeOfferTags for CurrentCategory; each offer needs a
            // grid item already, or the indexer throws KeyNotFoundException.
            scrollContext.offerItems = this.ComputeOfferTags(this.CurrentCategory);
            foreach (KeyValuePair<Nodes.Unit, string> current in scrollContext.offerItems)
            {
                ApplicationViewMonoBehaviour.DialogueShopCategoryBase.GridItem gridItem = this.gridItemsByOffer[current.Key];
                ApplicationViewMonoBehaviour.DialogueShopOfferContainerBase offerContainer = UnityGameObjectHelper.FindComponent<ApplicationViewMonoBehaviour.DialogueShopOfferContainerBase>(gridItem.GetItemObject(), true);
                // Only the first highlighted offer in iteration order becomes the scroll target;
                // later ones are highlighted without scrolling.
                if (null != this.HighlightedItems && this.HighlightedItems.Contains(current.Key.GetBonus()))
                {
                    offerContainer.SetHighlightState(ApplicationViewMonoBehaviour.DialogueShopOfferContainerBase.State.Highlight);
                    if (null == scrollContext.scrollTo)
                    {
                        scrollContext.scrollTo = gridItem.GetItemObject();
                    }
                }
                else
                {
                    offerContainer.SetHighlightState(ApplicationViewMonoBehaviour.DialogueShopOfferContainerBase.State.Normal);
                }
                foreach (ApplicationViewMonoBehaviour.TutorialConditionBase tutorialCondition in UnityComponentHelper.FindComponentsRecursively<ApplicationViewMonoBehaviour.TutorialConditionBase>(offerContainer, true))
                {
                    tutorialCondition.Update();
                }
                UnityUIHelper.SetActiveSilent(gridItem.GetItemObject(), true);
            }
            // Available offers outside the current category are hidden when they have a grid item.
            foreach (Nodes.Unit offer in this.AvailableOffers.Where(scrollContext.IsNotInOffers))
            {
                if (this.gridItemsByOffer.ContainsKey(offer))
                {
                    ApplicationViewMonoBehaviour.DialogueShopCategoryBase.GridItem hiddenItem = this.gridItemsByOffer[offer];
                    UnityUIHelper.SetActiveSilent(hiddenItem.GetItemObject(), false);
                }
            }
            // A state change is reported once, on the first grid item in the map, when any exist.
            if (0 < this.gridItemsByOffer.Count)
            {
                UnityUIHelper.NotifyStateChanged(Enumerable.FirstOrDefault(this.gridItemsByOffer.Values).GetItemObject());
            }
            // Without a target the grid is laid out and the panel moved back by its own x offset
            // to the start; with a target, ScrollToTarget is passed as the callback of Reposition
            // instead.
            if (null == scrollContext.scrollTo)
            {
                this.OfferItemsGrid.Reposition();
                this.OfferItemsPanel.MoveRelative(new Vector3(-((Component)this.OfferItemsPanel).transform.localPosition.x, 0f, 0f));
                this.OfferItemsPanel.ResetPosition();
            }
            else
            {
                this.OfferItemsGrid.Reposition(new Action(scrollContext.ScrollToTarget));
            }
            // Scroll optimizers and the panel are refreshed after the layout change.
            foreach (LifeViewMonoBehaviour.WidgetClippedScrollViewOptimizerBase optimizer in UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetClippedScrollViewOptimizerBase>(this, true))
            {
                optimizer.Refresh();
            }
            if (null != this.OfferItemsPanel.panel)
            {
                this.OfferItemsPanel.panel.Refresh();
            }
        }

        /// <summary>
        /// Hides the base GetChildDialogues. It binds each payment product to the first grid offer
        /// that matches it, sets its button handler and refreshes its category definitions.
        /// Products with no matching offer are skipped. It runs from AssignFacade,
        /// SetPaymentProducts and NotifyFinished, so products set before or after the grid is built
        /// still end up bound.
        /// </summary>
        protected new void GetChildDialogues()
        {
            if (this.PaymentProducts != null)
            {
                foreach (global::Core.TextEntry paymentProduct in this.PaymentProducts)
                {
                    ApplicationViewMonoBehaviour.DialogueShopCategoryBase.PaymentProductFilter productFilter = new ApplicationViewMonoBehaviour.DialogueShopCategoryBase.PaymentProductFilter();
                    productFilter.paymentProduct = paymentProduct;
                    Dictionary<Nodes.Unit, ApplicationViewMonoBehaviour.DialogueShopCategoryBase.GridItem>.KeyCollection keyCollection = this.gridItemsByOffer.Keys;
                    Nodes.Unit offer = keyCollection.FirstOrDefault(productFilter.MatchesProduct);
                    if (null != offer)
                    {
                        ApplicationViewMonoBehaviour.DialogueShopCategoryBase.GridItem gridItem = this.gridItemsByOffer[offer];
                        ApplicationViewMonoBehaviour.DialogueShopOfferContainerBase offerContainer = UnityGameObjectHelper.FindComponent<ApplicationViewMonoBehaviour.DialogueShopOfferContainerBase>(gridItem.GetItemObject(), true);
                        offerContainer.BindOffer(offer, productFilter.paymentProduct);
                        offerContainer.ApplyButtonParameter(productFilter.paymentProduct, new Action<object, Game2.PayloadEventArgs>(HandleOfferContainerEvent));
                        offerContainer.GetCategoryDefinitions();
                    }
                }
            }
        }

        private void BuildGridItems()
        {
            // The per-offer map is rebuilt from scratch, while gridItemsByCategory keeps earlier
            // items for reuse.
            this.gridItemsByOffer.Clear();
            ApplicationViewMonoBehaviour.DialogueShopCategoryBase.TagFilter tagFilter = new ApplicationViewMonoBehaviour.DialogueShopCategoryBase.TagFilter();
            tagFilter.tagsByOfferItems = new Dictionary<Nodes.Unit, string>();
            // Tags from every pending category go into one map; IsUntagged filters the pairs
            // before Dictionary.Add, which throws on a key already present.
            foreach (Handlers.LinkedNode category in this.PendingTasks)
            {
                Dictionary<Nodes.Unit, string> tags = this.ComputeOfferTags(category);
                foreach (KeyValuePair<Nodes.Unit, string> item in tags.Where(tagFilter.IsUntagged))
                {
                    tagFilter.tagsByOfferItems.Add(item.Key, item.Value);
                }
            }

            int index = 0;
            foreach (KeyValuePair<Nodes.Unit, string> current in tagFilter.tagsByOfferItems)
            {
                ApplicationViewMonoBehaviour.DialogueShopCategoryBase.GridItem gridItem = null;
                ApplicationViewMonoBehaviour.DialogueShopOfferContainerBase offerContainer = null;
                // An item is active only when preloading is on, its position minus the
                // added-offers count is within ThumbnailsPreloadCount, and its bonus belongs to
                // CurrentCategory. With a count of 3 and no added offers, positions 0 to 3
                // qualify.
                bool active = 0 < this.ThumbnailsPreloadCount && index - this.addedOffers.Count <= this.ThumbnailsPreloadCount && current.Key.GetBonus().Tags2().Contains(this.CurrentCategory);
                // An offer whose bonus already has a cached grid item reuses it.
                if (this.gridItemsByCategory.ContainsKey(current.Key.GetBonus()))
                {
                    gridItem = this.gridItemsByCategory[current.Key.GetBonus()];
                    LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase[] componentsRecursively = UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>(gridItem.GetItemObject(), true);
                    LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase dialogueDefinitionIconContainerBase = componentsRecursively.FirstOrDefault(HasIconContainer);
                    // On a tag change the old object goes back to the pool and one for the new tag
                    // is acquired; the texture of the first matching icon container is copied into
                    // the new object's icon containers.
                    if (!gridItem.MatchesTitle(current.Value))
                    {
                        ApplicationViewMonoBehaviour.DialogueShopCategoryBase.Pool.Destroy(gridItem.GetItemObject());
                        GameObject itemObject = ApplicationViewMonoBehaviour.DialogueShopCategoryBase.Pool.Acquire(current.Value);
                        if (null != dialogueDefinitionIconContainerBase)
                        {
                            LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase[] array = UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>(itemObject, true);
                            for (int i = 0; i < array.Length; i++)
                            {
                                LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase dialogueDefinitionIconContainerBase2 = array[i];
                                dialogueDefinitionIconContainerBase2.ShowTexture(dialogueDefinitionIconContainerBase.GetContentItems());
                            }
                        }
                        gridItem.Bind(itemObject, current.Value);
                        this.AddGridItemOffer(gridItem, current.Key, active);
                    }
                    else if (null == dialogueDefinitionIconContainerBase)
                    {
                        // With an unchanged tag the item is added only when no icon container
                        // passes HasIconContainer.
                        this.AddGridItemOffer(gridItem, current.Key, active);
                    }
                    offerContainer = UnityGameObjectHelper.FindComponent<ApplicationViewMonoBehaviour.DialogueShopOfferContainerBase>(gridItem.GetItemObject(), true);
                }
                else
                {
                    // New items are cached by bonus so later builds can reuse them.
                    gridItem = new ApplicationViewMonoBehaviour.DialogueShopCategoryBase.GridItem(current.Key.GetBonus());
                    GameObject newItemObject = ApplicationViewMonoBehaviour.DialogueShopCategoryBase.Pool.Acquire(current.Value);
                    gridItem.Bind(newItemObject, current.Value);
                    offerContainer = UnityGameObjectHelper.FindComponent<ApplicationViewMonoBehaviour.DialogueShopOfferContainerBase>(newItemObject, true);
                    this.AddGridItemOffer(gridItem, current.Key, active);
                    this.gridItemsByCategory.Add(current.Key.GetBonus(), gridItem);
                }
                // Offers whose bonus has a non-empty Label are bound with their payment product;
                // the others only get their charges set up.
                global::Core.TextEntry paymentProduct = this.FindPaymentProduct(current.Key, this.PaymentProducts);
                if (!string.IsNullOrEmpty(current.Key.GetBonus().Label))
                {
                    offerContainer.BindOffer(current.Key, paymentProduct);
                }
                else
                {
                    offerContainer.SetupOfferCharges(current.Key);
                }
                ((UnityEngine.Object)gridItem.GetItemObject()).name = string.Format(Text2.Messages2.Gz(), ++index);
                // Names start at 1 because index is pre-incremented; the object is then attached
                // under the grid.
                UnityUIHelper.AddChild(((Component)this.OfferItemsGrid).gameObject, gridItem.GetItemObject());
                // Each drag handler is pointed at its nearest parent scroll view, so pooled
                // objects placed in this grid scroll with it.
                foreach (UIDragScrollView dragScrollView in UnityGameObjectHelper.FindComponentsRecursively<UIDragScrollView>(gridItem.GetItemObject(), true))
                {
                    UIScrollView uIScrollView = UnityGameObjectHelper.FindParentComponent<UIScrollView>(((Component)dragScrollView).gameObject, true);
                    if (null != uIScrollView)
                    {
                        dragScrollView.scrollView = uIScrollView;
                    }
                }
                // Each offer appears once in the tag map and the map was cleared above, so this
                // Add meets no duplicate key.
                this.gridItemsByOffer.Add(current.Key, gridItem);
            }
        }
    }
}
