/*
 * Defines nested abstract bases for the life view's HUD buttons and dialogue containers, with each
 * dialogue base overriding parts of the AssignFacade, InitializeChildren and ReleaseChildren
 * lifecycle inherited from DialogueBase. Data is pushed in through setters or interface methods
 * before those calls: prompt keys, charge summaries, offer sets, definitions and asset paths.
 * AssignFacade builds lookup tables, writes values into property bags and child widgets, and
 * starts texture loads. Progress is reported with RaiseLoadStarted and RaiseLoadCompleted, either
 * at once, from a load callback or from NotifyFinished. The offer items container pools one child
 * view per charge and feeds each view through the same two interfaces the invoice container
 * implements, and ReleaseChildren drops pending load handles and cached state so the object can be
 * assigned again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Actions;
using App.Core;
using App.Threading;
using Archive;
using Core;
using Game2;
using Handlers;
using Life.Unity.Utility;
using Models;
using Nodes;
using Sessions;
using UnityEngine;

public partial class LifeViewMonoBehaviour
{
    /// <summary>
    /// Base for the HUD event monobehaviours
    /// </summary>
    public abstract class ButtonHudEventBase : ButtonTriggerableBase
    {
        #region HudEvent
        /// <summary>
        /// Enumeration of all possible events for buttons
        /// </summary>
        [Flags]
        public enum HudEvent
        {
            None,
            OpenShopPopup,
            OpenQuestBook,
            OpenShopPopupCategory,
            OpenOptions,
            OpenInventory,
            OpenWeb,
            OpenHelp
        }
        #endregion

        public HudEvent Event;
        public string[] Parameters;

        /// <summary>
        /// Multicast delegate that Refresh invokes. With no subscribers Refresh does nothing, and
        /// with several, each one receives the same Event and Parameters array in subscription
        /// order.
        /// </summary>
        public Action<HudEvent, string[]> EventCallbacks;

        public override void Refresh()
        {
            if (null != EventCallbacks)
                EventCallbacks(Event, Parameters);
        }
    }  
 
    public abstract class DialoguePromptBase : DialogueBase, IDialogueTitle
    {
        /// <summary>
        /// Starts empty, so icon containers get an empty icon name unless SetPromptKey or SetTitle
        /// runs before AssignFacade.
        /// </summary>
        private string promptKey = string.Empty;
        public UIRepositionGrid ItemsGrid;
        public GameObject ItemPrefab;

        /// <summary>
        /// Hides the item prefab, then passes the current prompt key to every
        /// DialogueInfoIconContainerBase found under this object and registers them as child
        /// dialogues. A key set after this call does not reach the containers until AssignFacade
        /// runs again.
        /// </summary>
        public override void AssignFacade(ContactPresenter presenter)
        {
            base.AssignFacade(presenter);
            if (null != ItemPrefab)
                Life.Unity.Utility.UnityUIHelper.HidePrefabs(ItemPrefab);

            DialogueInfoIconContainerBase[] iconContainers = gameObject.FindComponentsRecursively<DialogueInfoIconContainerBase>(true);
            foreach (DialogueInfoIconContainerBase container in iconContainers)
                container.SetIconName(promptKey);
            GetChildDialogues().AddRange(iconContainers);
        }
        /// <summary>
        /// Icon containers are released before the grid items are destroyed, and the base release
        /// runs last.
        /// </summary>
        public override void ReleaseChildren()
        {
            foreach (DialogueInfoIconContainerBase iconContainer in gameObject.FindComponentsRecursively<DialogueInfoIconContainerBase>(true))
                iconContainer.ReleaseChildren();
            if (null != ItemsGrid)
                ItemsGrid.DestroyChildren();
            base.ReleaseChildren();
        }
        public void SetPromptKey(string PromptAssetName)
        {
            promptKey = PromptAssetName;
        }

        /// <summary>
        /// Routes the interface's title straight into the prompt key, so a title given through
        /// IDialogueTitle is treated as the icon name.
        /// </summary>
        void IDialogueTitle.SetTitle(string title) { SetPromptKey(title); }
    }

    public abstract class DialogueChargeInvoiceContainerBase : DialogueBase, IChargeInvoiceReceiver, IOfferBinder
    {
        /// <summary>
        /// Display states of one charge row. BuildStateMap pairs each configured state with the
        /// GameObject at the same index in InvoiceStateItems.
        /// </summary>
        public enum InvoiceState
        {
            NO_EXCHANGE = 0,
            EXCHANGE,
            OK
        }

        /// <summary>
        /// Must list OK, EXCHANGE and NO_EXCHANGE, each once. A missing state makes the state
        /// lookups throw KeyNotFoundException, and a repeated one makes BuildStateMap throw on Add.
        /// </summary>
        public InvoiceState[] InvoiceStates;

        public GameObject[] InvoiceStateItems;

        #region Fields

        /// <summary>
        /// Null until SetChargeInvoice runs and cleared again by ReleaseChildren. ApplyInvoice
        /// dereferences it, so it must be set before each AssignFacade.
        /// </summary>
        CostedNode.CostSummary chargeInvoice2;

        IEnumerable<Unit> offers;

        private IStreamReader loadHandle;

        private Dictionary<InvoiceState, GameObject> stateObjects;

        /// <summary>
        /// Set when SetChargeInvoice or SetOffers receives a different reference than before.
        /// Cleared by InitializeChildren once the invoice has been reapplied.
        /// </summary>
        private bool isDirty;
        #endregion

        #region Overriden methods
        /// <summary>
        /// Order matters here: the state map must exist before ApplyInvoice, because ApplyInvoice
        /// ends by toggling the state objects through that map.
        /// </summary>
        public override void AssignFacade(ContactPresenter presenter)
        {
            base.AssignFacade(presenter);
            BuildStateMap();
            ApplyInvoice();
            RaiseLoadStarted();
            ProcessChildren();
        }

        public override void ReleaseChildren()
        {
            if (null != loadHandle)
            {
                // A non-null handle is handed ReadLine(true) before the reference is dropped.
                loadHandle.ReadLine(true);
                loadHandle = null;
            }
            if (null != stateObjects)
            {
                stateObjects.Clear();
                stateObjects = null;
            }
            chargeInvoice2 = null;
            base.ReleaseChildren();
        }

        /// <summary>
        /// Reapplies the invoice only when a setter saw a new reference since the last apply, then
        /// asks every label for its preloader so the labels pick up the refreshed values.
        /// </summary>
        public override void InitializeChildren()
        {
            if (isDirty)
            {
                ApplyInvoice();
                WidgetLabelBase[] labels = this.FindComponentsRecursively<WidgetLabelBase>(true);
                foreach (WidgetLabelBase label in labels)
                    label.GetPreloader();
                isDirty = false;
            }
            base.InitializeChildren();
        }
        #endregion

        #region Dialogue data management
        /// <summary>
        /// Compares by reference, so passing the same summary object again, even after its contents
        /// changed, does not mark the view dirty.
        /// </summary>
        public void SetChargeInvoice(CostedNode.CostSummary chargeInvoice)
        {
            if (chargeInvoice2 != chargeInvoice)
                isDirty = true;
            chargeInvoice2 = chargeInvoice;
        }

        public void SetOffers(IEnumerable<Unit> activeOffers)
        {
            if (offers != activeOffers)
                isDirty = true;
            offers = activeOffers;
        }

        void IOfferBinder.A(IEnumerable<Unit> offers) { SetOffers(offers); }
        void IOfferBinder.Show(IEnumerable<Unit> offers) { SetOffers(offers); }

        /// <summary>
        /// Pairs with the RaiseLoadStarted call in AssignFacade, so the load is reported complete
        /// only when the base dialogue finishes.
        /// </summary>
        protected override void NotifyFinished()
        {
            RaiseLoadCompleted();
            base.NotifyFinished();
        }

        #endregion

        #region Dialogue ui management

        /// <summary>
        /// Indexes InvoiceStateItems with each position of InvoiceStates, so InvoiceStateItems
        /// needs at least as many entries, or IndexOutOfRangeException is thrown.
        /// </summary>
        private void BuildStateMap()
        {
            stateObjects = new Dictionary<InvoiceState, GameObject>(InvoiceStates.Length);
            for (int i = 0; i < InvoiceStates.Length; i++)
                stateObjects.Add(InvoiceStates[i], InvoiceStateItems[i]);
        }


        /// <summary>
        /// Writes the node description, budget, spent amount and a suffixed description into
        /// CustomData, then binds the matching exchange offer, if any, to the property bag and to
        /// every custom-event button. Sprite and definition widgets always receive the charged
        /// node, whether or not an offer matched.
        /// </summary>
        private void ApplyInvoice()
        {
            CustomData.SetValue(Text2.Messages2.Gx(), PlaceholderExtensions.ToPlaceholder(chargeInvoice2.GetNode().Description, null));
            CustomData.SetValue(Text2.Messages2.LY(), chargeInvoice2.budget);
            CustomData.SetValue(Text2.Messages2.aCU(), chargeInvoice2.spent);
            CustomData.SetValue(Text2.Messages2.aDC(), PlaceholderExtensions.ToPlaceholder(chargeInvoice2.GetNode().Description + Text2.Messages2.aDc(), null));
            Unit exchange = FindMatchingOffer(chargeInvoice2, offers);
            if (null != exchange)
            {
                // Takes the spent value of the offer's first binding. First() throws if the
                // matched offer has no bindings.
                GetPropertyBag().SetValue(Text2.Messages2.acM(), exchange.bindings.First().spent);

                ButtonCustomEventBase[] customEventButtons = gameObject.FindComponentsRecursively<ButtonCustomEventBase>(true);
                foreach (ButtonCustomEventBase customEventButton in customEventButtons)
                    customEventButton.ObjectParameter = exchange;
            }
            {
                WidgetSpriteBase[] spriteComponents = gameObject.FindComponentsRecursively<WidgetSpriteBase>(true);
                foreach (WidgetSpriteBase spriteComponent in spriteComponents)
                    spriteComponent.SetSprites(new string[] { chargeInvoice2.GetNode().DisplayName });
            }
            {
                WidgetDefinitionSpriteBase[] definitionSpriteComponents = gameObject.FindComponentsRecursively<WidgetDefinitionSpriteBase>(true);
                foreach (WidgetDefinitionSpriteBase definitionSpriteComponent in definitionSpriteComponents)
                    definitionSpriteComponent.SetDefinition(chargeInvoice2.GetNode());
                ToggleStateObjects(chargeInvoice2);
            }
        }

        /// <summary>
        /// Actives are switched on before inactives are switched off. If one GameObject is
        /// configured for two states, the later SetActive(false) wins and it ends up hidden.
        /// </summary>
        private void ToggleStateObjects(CostedNode.CostSummary invoice)
        {
            foreach (GameObject g in GetActiveStateObjects(invoice))
            {
                g.SetActive(true);
            }
            foreach (GameObject g in GetInactiveStateObjects(invoice))
            {
                g.SetActive(false);
            }
        }

        /// <summary>
        /// Picks exactly one state. An invoice that is not overspent shows OK, an overspent one
        /// with a matching offer shows EXCHANGE, and any other shows NO_EXCHANGE.
        /// </summary>
        private IEnumerable<GameObject> GetActiveStateObjects(CostedNode.CostSummary invoice)
        {
            if (!invoice.IsOverspent())
            {
                return new GameObject[] { stateObjects[InvoiceState.OK] };
            }
            else if (null != FindMatchingOffer(invoice, offers))
            {
                return new GameObject[] { stateObjects[InvoiceState.EXCHANGE] };
            }
            else
            {
                return new GameObject[] { stateObjects[InvoiceState.NO_EXCHANGE] };
            }
        }

        /// <summary>
        /// Mirrors GetActiveStateObjects and returns every mapped object except the chosen one. The
        /// query is lazy and is enumerated right away by ToggleStateObjects.
        /// </summary>
        private IEnumerable<GameObject> GetInactiveStateObjects(CostedNode.CostSummary invoice)
        {
            if (!invoice.IsOverspent())
            {
                return stateObjects.Where(kv => kv.Key != InvoiceState.OK).Select(kv => kv.Value);
            }
            else if (null != FindMatchingOffer(invoice, offers))
            {
                return stateObjects.Where(kv => kv.Key != InvoiceState.EXCHANGE).Select(kv => kv.Value);
            }
            else
            {
                return stateObjects.Where(kv => kv.Key != InvoiceState.NO_EXCHANGE).Select(kv => kv.Value);
            }
        }

        /// <summary>
        /// Keeps the offers whose bonus owner is the invoice's node, then the ones whose product of
        /// GetNode, GetContainer and bonus Revision, truncated to int, equals the deficit. It
        /// returns the first of those whose parent is not EffectTable.mv, or null. A product of
        /// 14.9 truncates to 14, so it would not match a deficit of 15. Offers must have been set,
        /// or the query throws on a null source.
        /// </summary>
        private Unit FindMatchingOffer(CostedNode.CostSummary chargeInvoice, IEnumerable<Unit> receivedOffers)
        {
            IEnumerable<Unit> offers = from o in receivedOffers where o.GetBonus().GetOwner() == chargeInvoice.GetNode() select o;
            IEnumerable<Unit> offer =
                from offerNetwork in offers
                where (int)(offerNetwork.GetNode() * offerNetwork.GetContainer() * (float)offerNetwork.GetBonus().Revision) == chargeInvoice.GetDeficit()
                select offerNetwork;
            return offer.FirstOrDefault(o => EffectTable.mv != o.GetParent());
        }
        #endregion
    }

    public abstract class DialogueCollectionContainerBase : DialogueBase
    {
        #region Fields

        public string[] Ids;
        public DialogueBase[] Dialogues;
        /// <summary>
        /// Filled from the parallel Ids and Dialogues arrays on each AssignFacade and emptied on
        /// release.
        /// </summary>
        Dictionary<string, DialogueBase> dialoguesById = new Dictionary<string, DialogueBase>();

        #endregion

        #region Overriden methods
        /// <summary>
        /// The index is rebuilt before the base setup runs, so lookups through GetDialogue work
        /// from that point on.
        /// </summary>
        public override void AssignFacade(ContactPresenter presenter)
        {
            RebuildIndex();
            base.AssignFacade(presenter);
            RaiseLoadStarted();
            ProcessChildren();
        }

        public override void ReleaseChildren()
        {
            dialoguesById.Clear();
            // Each configured dialogue is released and initialized by this container, before the
            // base call, rather than on its own.
            foreach (DialogueBase item in Dialogues)
                item.ReleaseChildren();
            base.ReleaseChildren();
        }

        public override void InitializeChildren()
        {
            foreach (DialogueBase item in Dialogues)
                item.InitializeChildren();
            base.InitializeChildren();
        }
        #endregion

        #region Dialogue data management

        /// <summary>
        /// Throws KeyNotFoundException for an id that was not configured or after ReleaseChildren
        /// has emptied the index.
        /// </summary>
        public DialogueBase GetDialogue(string id)
        {
            return dialoguesById[id];
        }

        #endregion

        #region Dialogue ui management

        /// <summary>
        /// Iterates over Dialogues and reads Ids at the same index. A shorter Ids array throws
        /// IndexOutOfRangeException, and a repeated id throws on Add.
        /// </summary>
        private void RebuildIndex()
        {
            dialoguesById.Clear();
            for (int i = 0; i < Dialogues.Length; i++)
                dialoguesById.Add(Ids[i], Dialogues[i]);
        }
        #endregion
    }

    public abstract class DialogueDefinitionIconContainerBase : DialogueBase
    {
        #region Fields
        private RequirementNode definition;
        private IStreamReader loadHandle;

        #endregion

        /// <summary>
        /// Hides the base GetContentItems with new rather than overriding it, so a call through a
        /// DialogueBase reference still reaches the base collection, which the loading code below
        /// adds to. Returns null when there is no texture widget.
        /// </summary>
        public new Texture GetContentItems()
        {
            UIAdvancedTexture widget = this.FindComponent<UIAdvancedTexture>(true);
            return null == widget ? null : widget.mainTexture;
        }

        #region Overriden methods
        /// <summary>
        /// Without a texture widget on this object, the load is reported as started and completed
        /// at once. Otherwise the first matching branch picks the source: a Component2 name
        /// containing a slash is used as an asset path as is; a Component2 owned by a Block uses a
        /// formatted path from its own name or, if that is empty, the owner's tile textures; a
        /// Block definition uses its tile textures; any other named definition uses a second
        /// format. A definition with none of these completes immediately.
        /// </summary>
        public override void AssignFacade(ContactPresenter presenter)
        {
            base.AssignFacade(presenter);
            if (null == GetComponent<UIAdvancedTexture>())
            {
                RaiseLoadStarted();
                RaiseLoadCompleted();
                return;
            }
            UIAdvancedTexture widget = this.FindComponent<UIAdvancedTexture>(true);
            widget.material = null;
            // CollectViewData must have supplied the definition before this point, because the
            // later branches read definition.DisplayName directly.
            Component2 definitionMediaContainer = definition as Component2;
            if (null != definitionMediaContainer && !string.IsNullOrEmpty(definitionMediaContainer.DisplayName) && definitionMediaContainer.DisplayName.Contains('/'))
            {
                loadHandle = GetFacade().Store().LoadAssets<Texture2D>(new string[] { definition.DisplayName }, OnTextureLoaded, null, true);
                return;
            }
            else if (null != definitionMediaContainer && null != definitionMediaContainer.GetOwner() && TypeUtil.Is<Block>(definitionMediaContainer.GetOwner()))
            {
                if (!string.IsNullOrEmpty(definition.DisplayName))
                {
                    loadHandle = GetFacade().Store().LoadAssets<Texture2D>(
                        new string[] { string.Format(Text2.Messages2.JT(), definition.DisplayName) }, OnTextureLoaded, null, true);
                    return;
                }
                // TileLoader results go into the base content collection instead of loadHandle, so
                // ReleaseChildren does not hand them ReadLine.
                base.GetContentItems().Add(TileLoader.LoadTextures(new Block[] {
                    definitionMediaContainer.GetOwner() as Block }, OnTextureLoaded, null, GetFacade().Store()));
                return;
            }
            else if (TypeUtil.Is<Block>(definition))
            {
                base.GetContentItems().Add(TileLoader.LoadTextures(new Block[] {
                    definition as Block }, OnTextureLoaded, null, GetFacade().Store()));
                return;
            }
            else if (!string.IsNullOrEmpty(definition.DisplayName))
            {
                loadHandle = GetFacade().Store().LoadAssets<Texture2D>(
                    new string[] { string.Format(Text2.Messages2.aDD(), definition.DisplayName) }, OnTextureLoaded, null, true);
                return;
            }
            RaiseLoadStarted();
            RaiseLoadCompleted();
        }

        public override void ReleaseChildren()
        {
            if (null != loadHandle)
            {
                loadHandle.ReadLine(true);
                loadHandle = null;
            }
            // The material and texture are cleared so a reused dialogue does not show the previous
            // definition's image.
            UIAdvancedTexture widget = this.FindComponent<UIAdvancedTexture>(true);
            if (null != widget)
            {
                widget.material = null;
                widget.mainTexture = null;
            }
            base.ReleaseChildren();
        }
        #endregion

        #region Dialogue data management
        /// <summary>
        /// Sets the <see cref="RequirementNode"/> pointing to the data to show in the dialogue.
        /// </summary>
        /// <param name="definition"> Definition </param>
        public void CollectViewData(RequirementNode definition)
        {
            this.definition = definition;
        }
        #endregion

        #region Dialogue ui management
        /// <summary>
        /// Throws if no UIAdvancedTexture is found, because the found widget is used without a null
        /// check.
        /// </summary>
        public void ShowTexture(Texture texture)
        {
            this.FindComponent<UIAdvancedTexture>(true).mainTexture = texture;

            // Make the sprite pixel-perfect
            UnityUIHelper.MakePixelPerfect(transform);
        }

        /// <summary>
        /// Runs once the load finishes: the handle is cleared first so ReleaseChildren skips it.
        /// Only the first texture in the result is shown. Start and completion are raised even when
        /// the result is empty, so the dialogue still finishes without an image.
        /// </summary>
        private void OnTextureLoaded(Dictionary<string, Texture2D> disk, object[] ObjectWhateverYouAreGoingToAskOnPurpose)
        {
            loadHandle = null;
            if (0 < disk.Count)
            {
                KeyValuePair<string, Texture2D> texture = disk.First<KeyValuePair<string, Texture2D>>();
                ShowTexture(texture.Value);
            }
            RaiseLoadStarted();
            RaiseLoadCompleted();
        }
        #endregion
    }

    public abstract class DialogueGenericOfferItemsContainerBase : DialogueBase, IOfferBinder, IAvailableSlotReceiver
    {
        #region Fields

        public UnityEngine.GameObject ItemPrefab;
        public UIRepositionGrid ItemsGrid;

        /// <summary>
        /// When empty, every filtered offer is shown. Otherwise only offers whose bonus category
        /// converts to one of these codes are shown.
        /// </summary>
        public EventCodes.EventCode[] OfferFamiliesFilter;

        /// <summary>
        /// Drives which item views appear, while offers holds the unfiltered set handed to each
        /// item.
        /// </summary>
        private IEnumerable<Unit> filteredOffers;

        private IEnumerable<Unit> offers;

        private IStreamReader loadHandle;

        private bool isDirty;

        /// <summary>
        /// Maps each displayed charge to its view. It is refilled on every rebuild, and a charge
        /// object appearing twice in one rebuild makes Add throw.
        /// </summary>
        private Dictionary<CostedNode.CostSummary, DialogueBase> itemViewByCharge = new Dictionary<CostedNode.CostSummary, DialogueBase>();
        /// <summary>
        /// Pool of created item views, reused across rebuilds by position and emptied only by
        /// ReleaseChildren.
        /// </summary>
        private List<DialogueBase> itemViews = new List<DialogueBase>();

        #endregion

        #region Overriden methods
        /// <summary>
        /// Items are built before the base setup, so the new views are already in the child list
        /// the base AssignFacade works with.
        /// </summary>
        public override void AssignFacade(ContactPresenter presenter)
        {
            HidePrefab();
            RebuildItems();
            base.AssignFacade(presenter);
            RaiseLoadStarted();
            ProcessChildren();
        }

        public override void ReleaseChildren()
        {
            if (null != loadHandle)
            {
                loadHandle.ReadLine(true);
                loadHandle = null;
            }
            // After release both offer sets are null, so a later rebuild shows nothing until the
            // setters are called again.
            filteredOffers = null;
            offers = null;
            itemViewByCharge.Clear();
            itemViews.Clear();
            ItemsGrid.DestroyChildren();
            base.ReleaseChildren();
        }

        /// <summary>
        /// Rebuilds on every call, dirty or not, then refreshes the panel of the first widget found
        /// under the grid, if it has one.
        /// </summary>
        public override void InitializeChildren()
        {
            RebuildItems();
            UIWidget widget = ItemsGrid.GetComponentInChildren<UIWidget>();
            if (null != widget && null != widget.panel)
                widget.panel.Refresh();
            base.InitializeChildren();
        }
        #endregion

        #region Dialogue data management

        public void SetOffers(IEnumerable<Unit> offers)
        {
            if (this.offers != offers)
                isDirty = true;
            this.offers = offers;
        }

        /// <summary>
        /// Stores a lazy query rather than a list, so the filter is re-evaluated each time
        /// RebuildItems enumerates it. A null set, or one containing any null offer, stores null
        /// and shows no items.
        /// </summary>
        public void SetFilteredOffers(IEnumerable<Unit> offers)
        {
            if (filteredOffers != offers)
                isDirty = true;

            if (0 < OfferFamiliesFilter.Length)
            {
                if (null != offers && offers.All<Unit>(o => null != o))
                    filteredOffers = from o in offers where null != o && OfferFamiliesFilter.Contains(EventCodes.ToEventCode(o.GetBonus().Category)) select o;
                else
                    filteredOffers = null;
            }
            else
                filteredOffers = offers;
        }

        void IOfferBinder.A(IEnumerable<Unit> offers) { SetOffers(offers); }
        void IOfferBinder.Show(IEnumerable<Unit> offers) { SetOffers(offers); }
        void IAvailableSlotReceiver.a(IEnumerable<Unit> offers) { SetFilteredOffers(offers); }
        void IAvailableSlotReceiver.SetOfferItems(IEnumerable<Unit> offers) { SetFilteredOffers(offers); }

        protected override void NotifyFinished()
        {
            RaiseLoadCompleted();
            base.NotifyFinished();
        }
        #endregion

        #region Dialogue ui management

        /// <summary>
        /// Walks every charge of every filtered offer, reusing pooled view n when one exists and
        /// otherwise creating one from the prefab, then hides the remaining pooled views. With five
        /// pooled views and three charges, views 0 to 2 are rebound and shown and views 3 and 4 are
        /// hidden. With seven charges, all five are reused and two more are created.
        /// </summary>
        private void RebuildItems()
        {
            itemViewByCharge.Clear();
            int n = 0;
            if (null != filteredOffers)
            {
                foreach (Unit offer in filteredOffers)
                {
                    IEnumerable<CostedNode.CostSummary> chargesCount = offer.bindings;
                    foreach (CostedNode.CostSummary charge in chargesCount)
                    {
                        DialogueBase itemBase = null;
                        if (n < itemViews.Count)
                        {
                            itemBase = itemViews[n];
                            ++n;

                            BindItem(itemBase, charge);
                            // Reused views were assigned before, so they only need their children
                            // re-initialized after rebinding.
                            itemBase.InitializeChildren();
                        }
                        else
                        {
                            itemBase = Life.Unity.Utility.UnityGameObjectHelper
                                .FindComponent<DialogueBase>(Life.Unity.Utility.UnityUIHelper.CreateChild(ItemsGrid.gameObject, ItemPrefab, false), true);
                            itemBase.name = string.Format(Text2.Messages2.Gz(), n++);
                            BindItem(itemBase, charge);
                            // Without a facade yet, the new view is only registered as a child.
                            // The Contains check below keeps it from being added twice.
                            if (null != GetFacade())
                                itemBase.AssignFacade(GetFacade());
                            else
                                GetChildDialogues().Add(itemBase);
                            itemViews.Add(itemBase);
                            if (!GetChildDialogues().Contains(itemBase))
                                GetChildDialogues().Add(itemBase);
                        }
                        itemBase.gameObject.SetActive(true);
                        itemViewByCharge.Add(charge, itemBase);
                    }
                }
            }
            for (int i = n, ct = itemViews.Count; i < ct; i++)
                itemViews[i].gameObject.SetActive(false);
            isDirty = false;
            ItemsGrid.Reposition();
        }

        /// <summary>
        /// The item prefab must carry components implementing both IChargeInvoiceReceiver and
        /// IOfferBinder, or the as-cast yields null and the call throws. Each item receives the
        /// unfiltered offers, so it can search all of them for a matching exchange.
        /// </summary>
        private void BindItem(DialogueBase itemBase, CostedNode.CostSummary charge)
        {
            var chargeInvoiceReceiver = (itemBase.GetComponent(typeof(IChargeInvoiceReceiver)) as IChargeInvoiceReceiver);
            chargeInvoiceReceiver.SetChargeInvoice(charge);
            var offerBinder = (itemBase.GetComponent(typeof(IOfferBinder)) as IOfferBinder);
            offerBinder.SetOffers(offers);
        }

        private void HidePrefab()
        {
            Life.Unity.Utility.UnityUIHelper.HidePrefabs(ItemPrefab);
        }
        #endregion
    }

    public abstract class DialogueIconContainerBase : DialogueBase
    {
        #region Fields

        /// <summary>
        /// Asset path of the icon texture.
        /// </summary>
        public string Asset;
        private IStreamReader loadHandle;

        #endregion

        #region Overriden methods
        /// <summary>
        /// Without a texture widget on this object, the load completes immediately. Otherwise the
        /// widget's material is cleared and the icon is requested, with completion reported from
        /// OnIconLoaded.
        /// </summary>
        public override void AssignFacade(ContactPresenter presenter)
        {
            base.AssignFacade(presenter);
            if (null == GetComponent<UIAdvancedTexture>())
            {
                RaiseLoadStarted();
                RaiseLoadCompleted();
                
                return;
            }
            UIAdvancedTexture widget = this.FindComponent<UIAdvancedTexture>(true);
            widget.material = null;      
            loadHandle = GetFacade().Store().LoadAssets<Texture2D>(new string[] { Asset }, OnIconLoaded, null, true);
        }

        public override void ReleaseChildren()
        {
            if (null != loadHandle)
            {
                loadHandle.ReadLine(true);
                loadHandle = null;
            }
            base.ReleaseChildren();
        }

        #endregion

        #region Dialogue ui management

        /// <summary>
        /// Clears the handle first so ReleaseChildren skips it, shows only the first loaded
        /// texture, and reports start and completion even when nothing was loaded.
        /// </summary>
        private void OnIconLoaded(Dictionary<string, Texture2D> disk, object[] ObjectWhateverYouAreGoingToAskOnPurpose)
        {
            loadHandle = null;
            if (0 < disk.Count)
            {
                KeyValuePair<string, Texture2D> texture = disk.First<KeyValuePair<string, Texture2D>>();
                this.FindComponent<UIAdvancedTexture>(true).mainTexture = texture.Value;

                // Make the sprite pixel-perfect
                UnityUIHelper.MakePixelPerfect(transform);
            }
            RaiseLoadStarted();
            RaiseLoadCompleted();
        }
        #endregion
    }
}
