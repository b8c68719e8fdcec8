/*
 * Nested dialogue views for a market offer screen, account migration, SMS payment, a poll and a
 * resource info prompt. Most of them keep a pool of child objects that is reused by index: slots
 * are refilled in order, new ones are cloned from a prefab only when the pool runs short, and
 * leftover slots are deactivated rather than destroyed. Each dialogue's AssignFacade calls the
 * base first, so GetFacade() is set before children are built. Children built while no facade
 * exists go onto the child dialogue list instead of receiving one. The frame-switching dialogues
 * register their frames in AssignFacade and then keep exactly one frame active.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using App.Actions;
using Archive;
using Configuration;
using Core;
using Game2;
using Handlers;
using Hud;
using Nodes;
using Sessions;

public partial class ApplicationViewMonoBehaviour {
    public abstract partial class DialogueMarketOfferRewardsContainerBase : LifeViewMonoBehaviour.DialogueBase {
        // Helper.
        private List<GameObject> offeredObjects = new List<GameObject>(); // Offered.
        private List<GameObject> rewardObjects = new List<GameObject>(); // Rewards.
        /// <summary>
        /// Maps each bonus owner to the active item built for it in the latest refresh.
        /// </summary>
        private Dictionary<RequirementNode, GameObject> offeredByKey = new Dictionary<RequirementNode, GameObject>();
        /// <summary>
        /// Maps each parent requirement to the active reward item built for it in the latest
        /// refresh.
        /// </summary>
        private Dictionary<RequirementNode, GameObject> rewardByKey = new Dictionary<RequirementNode, GameObject>();
        private bool dirty = true;

        /// <summary>
        /// Runs two passes over offer.Nodes. The first shows one offered item per bonus owner, with
        /// the owner's summed score. The second shows one reward item per parent requirement, with
        /// the summed scaled input amount. The lookup maps are cleared first because Dictionary.Add
        /// would throw on a key left over from an earlier refresh.
        /// </summary>
        private void RefreshRewards() {
            this.offeredByKey.Clear();
            this.rewardByKey.Clear();

            { // Update sequence.
                // Counts the pool slots used so far; every slot from this index on is hidden
                // afterwards. For example, with 4 pooled objects and 2 groups, slots 0 and 1 are
                // refilled and slots 2 and 3 are deactivated.
                var o = 0;
                if((null != this.offer)
                    && (null != this.offer.Nodes)
                    && (0 < this.offer.Nodes.Count())) {
                    // Null nodes are dropped before GetBonus is called. Nodes whose bonuses share
                    // an owner collapse into a single group, and so into a single item.
                    var groups = from i in this.offer.Nodes where null != i group i by i.GetBonus().GetOwner();
                    foreach(var offerPair in groups) {
                        // Copied into a local so that each update closure captures its own group.
                        var pair = offerPair;

                        // Update components.
                        Action<GameObject> update = item => {
                            // Unsigned total of ComputeScore over every node in the group; nodes
                            // scoring 3 and 5 give a label quantity of 8.
                            var rewards = 0x0u;
                            foreach(var entry in pair) {
                                rewards += entry.ComputeScore();
                            }

                            // A fresh bag carries the quantity into every label below the item.
                            // Sprite widgets get the owner's DisplayName and definition widgets
                            // get the owner itself.
                            var data = new PropertyBag(new PropertyBag[0]);
                            data.Put(Constant.Intercommunication.QUANTITY, rewards);

                            foreach(var i in Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(item, true)) {
                                i.AddSource(data);
                            }

                            foreach(var i in Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetSpriteBase>(item, true)) {
                                i.SetSprites(new string[] { pair.Key.DisplayName });
                            }

                            foreach(var i in Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetDefinitionSpriteBase>(item, true)) {
                                i.SetDefinition(pair.Key);
                            }
                        };

                        var a = default(GameObject);
                        // Reuse branch: the existing slot is refilled, then GetPreloader is called
                        // on each of its labels. The create branch below does not make that call.
                        if(o < this.offeredObjects.Count) {
                            a = this.offeredObjects[o];
                            ++o;

                            update(a);

                            var views = Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(a, true);
                            foreach(var i in views) {
                                i.GetPreloader();
                            }
                        } else {
                            // A new instance is cloned from OfferedPrefab under RewardsGrid. It is
                            // named after its slot before o is incremented, so the third slot
                            // becomes "[2]".
                            a = Life.Unity.Utility.UnityUIHelper.CreateChild(this.RewardsGrid.gameObject, this.OfferedPrefab, false);
                            a.name = $"[{o++}]";

                            update(a);

                            // Refresh.
                            var controlled = Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueBase>(a, true);
                            // Dialogues inside the new item get the facade now if there is one;
                            // otherwise they are added to this dialogue's child list.
                            foreach(var i in controlled) {
                                if(null == this.GetFacade()) {
                                    base.GetChildDialogues().Add(i);
                                } else {
                                    i.AssignFacade(this.GetFacade());
                                }
                            }

                            this.offeredObjects.Add(a);
                        }

                        a.gameObject.SetActive(true);
                        // Each owner occurs once per pass because of the grouping, so this Add
                        // sees no duplicate key within a refresh.
                        this.offeredByKey.Add(pair.Key, a);
                    }
                }

                // Cleanup unused.
                for(var i = o; i < this.offeredObjects.Count; ++i) {
                    // Deactivated rather than destroyed so that later refreshes can reuse them.
                    this.offeredObjects[i].gameObject.SetActive(false);
                }
            }

            { // Reward sequence.
                var o = 0;
                if((null != this.offer)
                    && (null != this.offer.Nodes)
                    && (0 < this.offer.Nodes.Count())) {
                    // Accumulates the total amount per parent requirement across all nodes.
                    var o1 = new Dictionary<RequirementNode, long>();
                    foreach(var o2 in from i in this.offer.Nodes where null != i select i) {
                        // Each bonus's inputs are filtered by the scope of the facade's context.
                        // This needs a facade that casts to TrackerBase; a null facade makes the
                        // Context() call throw.
                        foreach(var r in ScopeExtensions.FilterByScope(o2.GetBonus().Inputs(), ((TrackerBase)this.GetFacade()).Context())) {
                            if(!o1.ContainsKey(r.GetParent())) {
                                o1.Add(r.GetParent(), 0);
                            }
                            // Adds the ceiling-scaled product of the node and container values.
                            // Two nodes contributing 10 and 5 to the same parent yield one item
                            // showing 15.
                            o1[r.GetParent()] += r.ScaleCeiling(o2.GetNode() * o2.GetContainer());
                        }
                    }

                    // One reward item per parent key, in the dictionary's enumeration order.
                    foreach(var amountPair in o1) {
                        var pair = amountPair;

                        // Update components.
                        Action<GameObject> update = item => {
                            var data = new PropertyBag(new PropertyBag[0]);
                            data.Put(Constant.Intercommunication.QUANTITY, pair.Value);

                            foreach(var i in Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(item, true)) {
                                i.AddSource(data);
                            }

                            foreach(var i in Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetSpriteBase>(item, true)) {
                                i.SetSprites(new string[] { pair.Key.DisplayName });
                            }

                            foreach(var i in Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetDefinitionSpriteBase>(item, true)) {
                                i.SetDefinition(pair.Key);
                            }
                        };

                        var a = default(GameObject);
                        if(o < this.rewardObjects.Count) {
                            a = this.rewardObjects[o];
                            ++o;

                            update(a);

                            var views = Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(a, true);
                            foreach(var i in views) {
                                i.GetPreloader();
                            }
                        } else {
                            // Reward items are placed in the same RewardsGrid as offered items,
                            // but are cloned from RewardPrefab.
                            a = Life.Unity.Utility.UnityUIHelper.CreateChild(this.RewardsGrid.gameObject, this.RewardPrefab, false);
                            a.name = $"[{o++}]";

                            update(a);

                            // Refresh.
                            var controlled = Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueBase>(a, true);
                            foreach(var i in controlled) {
                                if(null == this.GetFacade()) {
                                    base.GetChildDialogues().Add(i);
                                } else {
                                    i.AssignFacade(this.GetFacade());
                                }
                            }

                            this.rewardObjects.Add(a);
                        }

                        a.gameObject.SetActive(true);

                        this.rewardByKey.Add(pair.Key, a);
                    }
                }

                // Cleanup unused.
                for(var i = o; i < this.rewardObjects.Count; ++i) {
                    this.rewardObjects[i].gameObject.SetActive(false);
                }

                // Repositioned once, after both passes, so the grid lays out the active items of
                // both kinds together.
                this.RewardsGrid.Reposition();
            }
        }
        /// <summary>
        /// Subtracts the context's GetTotalBytes value from the track's StartTime and treats the
        /// result as TimeSpan ticks (100 ns units). The seconds are truncated to int and boxed, so
        /// a difference of 30,000,000 ticks gives 3. The result is negative once the start has
        /// passed. The argument must be a Track, since the as-cast yields null otherwise.
        /// </summary>
        private object GetRemainingSeconds(object o) {
            return (int)(new TimeSpan((o as Track).StartTime - ((TrackerBase)this.GetFacade()).Context().GetTotalBytes())).TotalSeconds;
        }
        /// <summary>
        /// Hides each prefab template, skipping either one that is not assigned.
        /// </summary>
        private void HidePrefabInstances() {
            if(null != this.OfferedPrefab) {
                Life.Unity.Utility.UnityUIHelper.HidePrefabs(this.OfferedPrefab);
            }

            if(null != this.RewardPrefab) {
                Life.Unity.Utility.UnityUIHelper.HidePrefabs(this.RewardPrefab);
            }
        }
    }
    /// <summary>
    /// Lists the offer tracks from SetOfferGroups in MarketOffersGrid, using one pooled container
    /// per track, and mirrors the chosen track in SelectedOfferContainer. SetOfferGroups must come
    /// before AssignFacade or InitializeChildren, because both rebuild from the stored list.
    /// </summary>
    public abstract class DialogueMarketOffersBase : LifeViewMonoBehaviour.DialogueBase {
        // Components.
        public UIRepositionGrid MarketOffersGrid;
        public DialogueMarketOfferContainerBase MarketOfferPrefab;
        public DialogueMarketOfferContainerBase SelectedOfferContainer;
        // Data.
        private IList<Track> offerGroups;
        // Helpers.
        private List<DialogueMarketOfferContainerBase> offerContainers = new List<DialogueMarketOfferContainerBase>();
        /// <summary>
        /// Rebuilt on every RebuildOfferList; a track listed twice would make Add throw.
        /// </summary>
        private Dictionary<Track, DialogueMarketOfferContainerBase> containersByOffer = new Dictionary<Track, DialogueMarketOfferContainerBase>();

        protected void Init() {
        }

        /// <summary>
        /// The base call comes first so containers created during the rebuild receive the facade
        /// directly. The prefab is hidden before it is cloned, and ProcessChildren runs only after
        /// the selected container has been registered.
        /// </summary>
        public override void AssignFacade(ContactPresenter part) {
            base.AssignFacade(part);
            this.HideOfferPrefab();
            this.RebuildOfferList();

            if(null != this.SelectedOfferContainer) {
                base.GetChildDialogues().Add(this.SelectedOfferContainer);
            }

            this.ProcessChildren();
        }
        /// <summary>
        /// Rebuilds the list, refreshes only this dialogue's own labels, then calls OnLoadFinishing
        /// before the base initialization.
        /// </summary>
        public override void InitializeChildren() {
            this.RebuildOfferList();

            // IsOwnedByThis leaves out labels whose preloader is a nested offer container.
            var labels = Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(this, true).Where(this.IsOwnedByThis);
            foreach(var i in labels) {
                i.GetPreloader();
            }

            this.OnLoadFinishing();

            base.InitializeChildren();
        }
        /// <summary>
        /// Pooled containers are destroyed, not just hidden, so the next rebuild clones fresh ones
        /// from the prefab. SelectedOfferContainer is released but kept, and must be assigned here;
        /// AssignFacade tolerates it being null.
        /// </summary>
        public override void ReleaseChildren() {
            this.offerGroups = (null);

            foreach(var i in this.offerContainers) {
                i.ReleaseChildren();
                UnityEngine.Object.Destroy(i.gameObject);
            }
            this.offerContainers.Clear();

            this.SelectedOfferContainer.ReleaseChildren();

            this.containersByOffer.Clear();

            base.ReleaseChildren();
        }

        /// <summary>
        /// Load started and load completed are raised back to back.
        /// </summary>
        protected override void NotifyFinished() {
            base.NotifyFinished();
            this.RaiseLoadStarted();

            this.RaiseLoadCompleted();
        }

        // Actions.
        public void SetOfferGroups(IList<Track> homeOffers) {
            this.offerGroups = homeOffers;
        }
        /// <summary>
        /// Passes the track to the selected container and sets it as ObjectParameter on every
        /// custom-event button under this dialogue, including buttons inside the listed containers.
        /// </summary>
        public void SelectOffer(Track transaction) {
            this.SelectedOfferContainer.SetOffer(transaction);
            var buttons = Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(this, true);
            foreach(var i in buttons) {
                i.ObjectParameter = transaction;
            }
        }

        /// <summary>
        /// Places one container per track in the pool-by-index pattern and records the
        /// track-to-container mapping. New containers are cloned from MarketOfferPrefab under
        /// MarketOffersGrid.
        /// </summary>
        private void RebuildOfferList() {
            this.containersByOffer.Clear();

            var o = 0;
            if(null != this.offerGroups) {
                foreach(var i in this.offerGroups) {
                    var j = default(DialogueMarketOfferContainerBase);
                    if(o < this.offerContainers.Count) {
                        j = this.offerContainers[o];
                        ++o;

                        // Renamed because a reused slot may now hold a different track.
                        j.name = $"Transaction[{i.Index}]";
                        j.SetOffer(i);

                        var labels = Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(j, true);
                        foreach(var k in labels) {
                            k.GetPreloader();
                        }
                    } else {
                        // The prefab's GameObject is cloned, then the container component is
                        // looked up on the clone.
                        j = Life.Unity.Utility.UnityGameObjectHelper.FindComponent<DialogueMarketOfferContainerBase>(Life.Unity.Utility.UnityUIHelper.CreateChild(MarketOffersGrid.gameObject, this.MarketOfferPrefab.gameObject, false), true);
                        j.name = $"Transaction[{i.Index}]";
                        ++o;

                        j.SetOffer(i);

                        this.offerContainers.Add(j);

                        if(null != this.GetFacade()) {
                            j.AssignFacade(this.GetFacade());
                        } else {
                            base.GetChildDialogues().Add(j);
                        }
                    }

                    // Turn on.
                    j.gameObject.SetActive(true);

                    // Registered after activation, so the map only holds containers that are
                    // visible.
                    this.containersByOffer.Add(i, j);
                }
            }

            // Cleanup unused.
            for(var i = o; i < this.offerContainers.Count; ++i) {
                // With 5 pooled containers and 3 tracks, containers 3 and 4 are deactivated here.
                this.offerContainers[i].gameObject.SetActive(false);
            }

            this.MarketOffersGrid.Reposition();
        }
        private void HideOfferPrefab() {
            // Requires MarketOfferPrefab to be assigned.
            Life.Unity.Utility.UnityUIHelper.HidePrefabs(this.MarketOfferPrefab.gameObject);
        }
        private bool IsOwnedByThis(LifeViewMonoBehaviour.WidgetLabelBase label) {
            // A label whose preloader is not a DialogueMarketOffersBase gives null here, so the
            // comparison is false.
            return (((LifeViewMonoBehaviour.RefreshableBase)label).GetPreloader() as DialogueMarketOffersBase) == this;
        }
    }
    /// <summary>
    /// Switches among eight migration frames: register and upload prompts, upload progress, and
    /// finished or failed results. The frame is chosen from REGISTER or UPLOAD values in the custom
    /// data.
    /// </summary>
    public abstract class DialogueMigrationBase : LifeViewMonoBehaviour.DialogueBase {
        private List<GameObject> promptObjects = new List<GameObject>();

        // UI/Widgets.
        public GameObject DialoguePromptRegister;
        public GameObject DialoguePromptUpload;
        public GameObject DialogueFailedRegister;
        public GameObject DialogueUploadProgress;
        public GameObject DialogueFinishedFacebook;
        public GameObject DialogueFinishedHonkyTonk;
        public GameObject DialogueFailedFacebook;
        public GameObject DialogueFailedHonkyTonk;

        // Actions.
        public override void AssignFacade(ContactPresenter part) {
            // Each call appends the eight frames again. ShowOnly still works with duplicates
            // because it deactivates every entry before activating one.
            base.AssignFacade(part);

            this.promptObjects.Add(this.DialoguePromptRegister);
            this.promptObjects.Add(this.DialoguePromptUpload);
            this.promptObjects.Add(this.DialogueFailedRegister);
            this.promptObjects.Add(this.DialogueUploadProgress);
            this.promptObjects.Add(this.DialogueFinishedFacebook);
            this.promptObjects.Add(this.DialogueFinishedHonkyTonk);
            this.promptObjects.Add(this.DialogueFailedFacebook);
            this.promptObjects.Add(this.DialogueFailedHonkyTonk);

            // The register prompt is the first frame shown.
            this.ShowOnly(this.DialoguePromptRegister);

            this.ProcessChildren();
        }
        /// <summary>
        /// Unlike the market list, this refreshes every label below the dialogue without filtering
        /// by owner.
        /// </summary>
        public override void InitializeChildren() {
            var labels = Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(this, true);
            foreach(var i in labels) {
                i.GetPreloader();
            }

            base.InitializeChildren();
        }

        /// <summary>
        /// REGISTER takes precedence over UPLOAD when both are present. HONKYTONK shows upload
        /// progress, FACEBOOK shows the HonkyTonk finished frame, and
        /// ACCOUNT_MIGRATED_TO_ANOTHER_UID shows the HonkyTonk failed frame. Any other state keeps
        /// the current frame, and the base handler always runs last.
        /// </summary>
        public override void ApplyCustomData(Life.Unity.Model.ViewCustomDataSet data) {
            if(data.Contains(Constant.Intercommunication.REGISTER)) {
                var register = (MigrationState)data[Constant.Intercommunication.REGISTER];
                switch(register) {
                    case MigrationState.HONKYTONK:
                    this.ShowOnly(this.DialogueUploadProgress);
                    break;

                    case MigrationState.FACEBOOK:
                    this.ShowOnly(this.DialogueFinishedHonkyTonk);
                    break;

                    case MigrationState.ACCOUNT_MIGRATED_TO_ANOTHER_UID:
                    this.ShowOnly(this.DialogueFailedHonkyTonk);
                    break;

                    default: break;
                }
            } else if(data.Contains(Constant.Intercommunication.UPLOAD)) {
                var upload = (EventKind)data[Constant.Intercommunication.UPLOAD];
                // The as-cast yields null when the email value is not a string.
                var email = data[Constant.Intercommunication.EMAIL] as string;

                // Codes below 400 count as success: the email is stored for labels, labels are
                // refreshed, and the upload prompt is shown. Conflict and every other code show
                // the same failed-register frame.
                if((int)upload < 400) {
                    this.GetPropertyBag().SetValue(Constant.Intercommunication.EMAIL, email);

                    this.InitializeChildren();

                    this.ShowOnly(this.DialoguePromptUpload);
                } else if(EventKind.Conflict == upload) {
                    this.ShowOnly(this.DialogueFailedRegister);
                } else {
                    this.ShowOnly(this.DialogueFailedRegister);
                }
            }

            base.ApplyCustomData(data);
        }

        /// <summary>
        /// Public action that switches straight to the upload prompt.
        /// </summary>
        public void GetContentItems() {
            this.ShowOnly(DialoguePromptUpload);
        }

        protected override void NotifyFinished() {
            base.NotifyFinished();
            this.RaiseLoadStarted();
            this.RaiseLoadCompleted();
        }

        // Helper.
        private void ShowOnly(GameObject frame) {
            // A frame missing from the list is ignored. Before AssignFacade the list is empty, so
            // every call does nothing.
            if(this.promptObjects.Contains(frame)) {
                foreach(var i in this.promptObjects) {
                    i.SetActive(false);
                }

                frame.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Holds a text entry and a selected offer for an SMS purchase. It publishes the cost tag and
    /// SKU into the property bag, hands the entry to every custom-event button, and switches among
    /// six state frames. SetPurchase may be called before or after AssignFacade; either way the
    /// icon containers get filled once both the offer and the facade exist.
    /// </summary>
    public abstract class DialoguePixtelSmsPaymentBase : LifeViewMonoBehaviour.DialogueBase {
        // Data.
        private TextEntry purchaseInfo;
        private Unit selectedOffer;
        // Helpers.
        private readonly List<GameObject> stateObjects = new List<GameObject>();

        // Widgets.
        public GameObject DialogueConfirm;
        public GameObject DialoguePurchaseSending;
        public GameObject DialoguePurchaseFailed;
        public GameObject DialoguePurchasePending;
        public GameObject DialogueCode;
        public GameObject DialogueCodeRetry;
        
        // Actions.
        public override void AssignFacade(ContactPresenter part) {
            base.AssignFacade(part);

            // Covers the case where SetPurchase ran before a facade existed. The bonus is cast to
            // RequirementNode for the icon containers.
            if(null != this.selectedOffer) {
                foreach(var i in Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>(this, true)) {
                    i.CollectViewData((RequirementNode)this.selectedOffer.GetBonus());
                    i.AssignFacade(this.GetFacade());
                }
            }

            this.stateObjects.Add(this.DialogueConfirm);
            this.stateObjects.Add(this.DialoguePurchaseSending);
            this.stateObjects.Add(this.DialoguePurchaseFailed);
            this.stateObjects.Add(this.DialoguePurchasePending);
            this.stateObjects.Add(this.DialogueCode);
            this.stateObjects.Add(this.DialogueCodeRetry);

            // Every state frame starts hidden; nothing shows until ShowState is called.
            foreach(var i in stateObjects) {
                i.SetActive(false);
            }

            // Paired with RaiseLoadCompleted in NotifyFinished.
            this.RaiseLoadStarted();
            this.ProcessChildren();
        }
        public override void ReleaseChildren() {
            // Cleared so that the next AssignFacade does not add the frames twice.
            this.stateObjects.Clear();

            foreach(var i in Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueRootItemContainerBase>(this, true)) {
                i.ReleaseChildren();
            }
            this.purchaseInfo = (null);
            this.selectedOffer = (null);

            base.ReleaseChildren();
        }

        /// <summary>
        /// Clears the label text of every UIInput inside the target frame, then activates only that
        /// frame. A frame not in the list hides every listed frame and is left as it was itself.
        /// </summary>
        public void ShowState(GameObject frame) {
            foreach(var i in Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<UIInput>(frame, true)) {
                i.label.text = string.Empty;
            }

            foreach(var i in this.stateObjects) {
                i.SetActive(i == frame);
            }
        }
        /// <summary>
        /// When the text entry is non-null, the cost placeholder is built from the offer's bonus,
        /// so the offer must be non-null too. A null entry resets the cost and SKU to empty
        /// strings.
        /// </summary>
        public void SetPurchase(TextEntry definition, Unit IncentiveTransaction) {
            this.purchaseInfo = definition;
            this.selectedOffer = IncentiveTransaction;
            if(null != this.purchaseInfo) {
                this.GetPropertyBag().SetValue(Constant.Intercommunication.TOTAL_REGION_CURRENCY_PURCHASE_COST, PlaceholderExtensions.ToPlaceholder(Life.Unity.Utility.UnityUIHelper.GetOfferLocalizationTag(IncentiveTransaction.GetBonus()), null));
                this.GetPropertyBag().SetValue(Constant.Intercommunication.IAB_ADD_ON_SKU, definition.Language);
            } else {
                this.GetPropertyBag().SetValue(Constant.Intercommunication.TOTAL_REGION_CURRENCY_PURCHASE_COST, string.Empty);
                this.GetPropertyBag().SetValue(Constant.Intercommunication.IAB_ADD_ON_SKU, string.Empty);
            }

            // Icons are filled here only when both the offer and the facade exist; otherwise
            // AssignFacade does it later.
            if(null != IncentiveTransaction && null != this.GetFacade()) {
                foreach(var i in Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>(this, true)) {
                    i.CollectViewData((RequirementNode)IncentiveTransaction.GetBonus());
                    i.AssignFacade(this.GetFacade());
                }
            }

            // Buttons receive the text entry even when it is null.
            foreach(var i in Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(this, true)) {
                i.ObjectParameter = definition;
            }

            // Only labels whose preloader is this dialogue are refreshed, not labels owned by
            // nested dialogues.
            var labels = from i in Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(this, true)
                        where this.IsThisWidget(i)
                        select i;
            foreach(var i in labels) {
                i.GetPreloader();
            }
        }

        protected override void NotifyFinished() {
            base.NotifyFinished();
            this.RaiseLoadCompleted();
        }

        private bool IsThisWidget(LifeViewMonoBehaviour.WidgetLabelBase label) {
            // Equals against the as-cast result, which is null for preloaders of another type,
            // giving false.
            return this.Equals(((LifeViewMonoBehaviour.RefreshableBase)label).GetPreloader() as DialoguePixtelSmsPaymentBase);
        }
    }
    /// <summary>
    /// Toggles between a poll window and a feedback window.
    /// </summary>
    public abstract class DialoguePollBase : LifeViewMonoBehaviour.DialogueBase {
        private readonly List<GameObject> windowObjects = new List<GameObject>();
        
        public GameObject WindowPoll;
        public GameObject WindowFeedback;

        public override void AssignFacade(ContactPresenter part) {
            base.AssignFacade(part);

            this.windowObjects.Add(this.WindowPoll);
            this.windowObjects.Add(this.WindowFeedback);

            // Load completes immediately, with no waiting between started and completed.
            this.RaiseLoadStarted();
            this.RaiseLoadCompleted();
        }

        public override void ReleaseChildren() {
            base.ReleaseChildren();
        }

        public void GetContentItems() {
            this.ShowWindow(this.WindowPoll);
        }

        /// <summary>
        /// Shows the feedback window. In this class the name GetChildDialogues refers to this void
        /// action.
        /// </summary>
        public void GetChildDialogues() {
            this.ShowWindow(this.WindowFeedback);
        }

        /// <summary>
        /// If the frame is not registered, both windows end up hidden.
        /// </summary>
        private void ShowWindow(GameObject frame) {
            foreach(var i in this.windowObjects) {
                i.SetActive(i == frame);
            }
        }
    }
    public abstract partial class DialoguePromptResourceInfoBase : LifeViewMonoBehaviour.DialoguePromptBase, IResourceHolder {
        private IDictionary<string, object> dataByKey;
        private Life.Unity.Utility.UnityUIHelper.ResetScrollViewHelper scrollHelper;
        private static Func<LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase, bool> emptyIconFilter;

        // Resource prefabs
        public GameObject PrefabCategory;
        public GameObject CategoryObjects;
        public GameObject OffersObjects;
        public GameObject OthersObjects;

        /// <summary>
        /// Hides the category prefab, then creates the scroll reset helper once, only when
        /// ItemsGrid is set, from its nearest UIScrollView parent. Refresh runs before load started
        /// is raised and before ProcessChildren.
        /// </summary>
        public override void AssignFacade(ContactPresenter part) {
            base.AssignFacade(part);

            Life.Unity.Utility.UnityUIHelper.HidePrefabs(this.PrefabCategory); 

            if(null != this.ItemsGrid && null == this.scrollHelper) {
                this.scrollHelper = new Life.Unity.Utility.UnityUIHelper.ResetScrollViewHelper(Life.Unity.Utility.UnityGameObjectHelper.FindParentComponent<UIScrollView>(this.ItemsGrid.gameObject, true));
            }

            this.Refresh();
            this.RaiseLoadStarted();
            this.ProcessChildren();
        }
        public override void ReleaseChildren() {
            // Child dialogues are released, destroyed and removed, then the scroll view is reset
            // and the stored values are dropped.
            foreach(var i in this.childDialogues) {
                i.ReleaseChildren();
                UnityEngine.Object.Destroy(i.gameObject);
            }
            this.childDialogues.Clear();

            if(null != this.scrollHelper) {
                this.scrollHelper.Reset();
            }
            this.dataByKey = null;

            base.ReleaseChildren();
        }

        // Actions.
        public void SetResourceValues(IDictionary<string, object> model) {
            this.dataByKey = model;
        }

        /// <summary>
        /// Explicit interface implementation that forwards to SetResourceValues.
        /// </summary>
        void IResourceHolder.SetResources(IDictionary<string, object> resources) { SetResourceValues(resources); }

        /// <summary>
        /// Completes the load that was started in AssignFacade.
        /// </summary>
        protected override void NotifyFinished() {
            base.NotifyFinished();
            this.RaiseLoadCompleted();
        }
    }
}
