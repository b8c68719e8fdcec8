/*
 * Shop and harvest-building dialogue views for a Unity UI. A shop overview builds one button per
 * category from prefabs, then fills the button textures when an asset load calls back. Offer
 * filters build a map from each offer to a display tag based on the offer's state. Offer
 * customizers take such a map and overwrite entries in place, keeping the stored tag as the
 * fallback. The tile-object and harvest-level dialogues need their data setters called before
 * AssignFacade or InitializeChildren. Those methods bind buttons and child containers and raise a
 * load-started signal, and NotifyFinished or the texture callback raises load-completed.
 */
using System.Linq;

public partial class ApplicationViewMonoBehaviour
{
    public abstract partial class DialogueShopOverviewBase : global::LifeViewMonoBehaviour.DialogueBase, global::App.Scenes.IMeshHandler
    {
        protected DialogueShopOverviewBase()
        {
        }

        /// <summary>
        /// Name a grid must carry for IsNamedGrid to accept it; it is read once when the type
        /// initializes.
        /// </summary>
        private static readonly global::System.String GridName = global::Text2.Messages2.act();
        /// <summary>
        /// Button GameObject created for each category in PopulateCategories, keyed by category so
        /// ApplyCategoryTextures can find it. Add throws if the same category is bound twice
        /// without the dictionary being cleared.
        /// </summary>
        private readonly global::System.Collections.Generic.Dictionary<global::Handlers.LinkedNode, global::UnityEngine.GameObject> buttonsByCategory = new global::System.Collections.Generic.Dictionary<global::Handlers.LinkedNode, global::UnityEngine.GameObject>();

        /// <summary>
        /// Prefab GameObjects keyed by the prefab name that MapCategoryFilters returns for a
        /// category. A category whose name has no entry here makes PopulateCategories throw
        /// KeyNotFoundException.
        /// </summary>
        private global::System.Collections.Generic.Dictionary<global::System.String, global::UnityEngine.GameObject> categoryPrefabs = new global::System.Collections.Generic.Dictionary<global::System.String, global::UnityEngine.GameObject>();

        /// <summary>
        /// Name a UITexture must carry for IsNamedTexture to accept it; only textures with this
        /// name inside a category button receive the loaded image.
        /// </summary>
        private static readonly global::System.String TextureName = global::Text2.Messages2.acU();

        /// <summary>
        /// Cached delegate over IsNamedTexture, created on the first texture callback and shared by
        /// every instance because it is static.
        /// </summary>
        private static global::System.Func<UITexture, global::System.Boolean> textureFilter;

        /// <summary>
        /// Builds the category buttons and starts the texture load; ApplyCategoryTextures finishes
        /// the work that starts here.
        /// </summary>
        private void PopulateCategories()
        {
            // The grid's UIPrefab holds the template objects; they are hidden so only the clones
            // made below show up in the grid.
            global::UnityEngine.GameObject[] prefabs = global::Life.Unity.Utility.UnityComponentHelper.FindComponent<UIPrefab>(this.offerGrid, true).Prefabs;
            global::Life.Unity.Utility.UnityUIHelper.HidePrefabs(prefabs);
            global::System.Collections.Generic.Dictionary<global::System.String, global::Handlers.LinkedNode> categoriesByTexture = new global::System.Collections.Generic.Dictionary<global::System.String, global::Handlers.LinkedNode>();
            // Categories missing from this map are skipped, so the filter component decides which
            // categories get a button.
            global::System.Collections.Generic.Dictionary<global::Handlers.LinkedNode, global::System.String> prefabNames = this.MapCategoryFilters();
            global::System.Int32 index = 0;
            // Iterates this.categories in its own order, so button names follow that order rather
            // than the map's.
            foreach (global::Handlers.LinkedNode category in this.categories)
            {
                global::System.String prefabName;
                if (prefabNames.TryGetValue(category, out prefabName))
                {
                    global::UnityEngine.GameObject child = global::Life.Unity.Utility.UnityUIHelper.CreateChild(this.offerGrid.gameObject, this.categoryPrefabs[prefabName], false);
                    // index += 1 yields the new value, so the first button gets 1, the second 2,
                    // and so on. Skipped categories do not advance the count.
                    child.gameObject.name = global::System.String.Format(global::Text2.Messages2.Gz(), (index += 1));
                    global::ApplicationViewMonoBehaviour.DialogueShopCategoryContainerBase container = global::Life.Unity.Utility.UnityGameObjectHelper.FindComponent<global::ApplicationViewMonoBehaviour.DialogueShopCategoryContainerBase>(child.gameObject, true);
                    // A prefab without a category container still gets a button and a texture
                    // slot, but no binding, event handler or facade.
                    if (null != container)
                    {
                        container.BindCategory(category);
                        container.ApplyButtonParameter(category, new global::System.Action<global::System.Object, global::Game2.PayloadEventArgs>(this.HandleCategoryContainerEvent));
                        container.AssignFacade(this.GetFacade());
                    }

                    this.buttonsByCategory.Add(category, child);
                    // The asset key is a fixed prefix plus the category DisplayName. Two
                    // categories sharing a DisplayName make Add throw ArgumentException after the
                    // first button has already been created.
                    categoriesByTexture.Add(global::Text2.Messages2.acQ() + category.DisplayName, category);
                    child.gameObject.SetActive(true);
                }
            }

            // Reposition runs after all children are active so the grid lays out the new buttons
            // rather than the hidden templates.
            this.offerGrid.Reposition();
            // Paired with RaiseLoadCompleted in ApplyCategoryTextures, which runs when the asset
            // load returns.
            this.RaiseLoadStarted();
            // categoriesByTexture goes along as the callback parameter, so the callback can map
            // each returned key back to its category without holding it in a field.
            this.pendingTextureRequest = this.GetFacade().Store().LoadAssets<global::UnityEngine.Texture2D>(global::Algorithms.Enumerables.I<global::System.String>(categoriesByTexture.Keys), new global::App.Views.Callback<global::UnityEngine.Texture2D>(this.ApplyCategoryTextures), new global::System.Object[]
            {
                categoriesByTexture
            }, true);
        }

        /// <summary>
        /// Delegates to the first DialogueShopCategoryFilterDefaultBase found from this component.
        /// It passes the categories, the filter context and the facade's context, and gets back
        /// category-to-prefab-name pairs.
        /// </summary>
        private global::System.Collections.Generic.Dictionary<global::Handlers.LinkedNode, global::System.String> MapCategoryFilters()
        {
            global::ApplicationViewMonoBehaviour.DialogueShopCategoryFilterDefaultBase categoryFilter = global::Life.Unity.Utility.UnityComponentHelper.FindComponent<global::ApplicationViewMonoBehaviour.DialogueShopCategoryFilterDefaultBase>(this, true);
            return categoryFilter.FilterCategories(this.categories, this.filterContext, ((Configuration.TrackerBase)this.GetFacade()).Context());
        }

        /// <summary>
        /// Callback of the asset load started in PopulateCategories. parameters[0] must be the
        /// key-to-category dictionary built there.
        /// </summary>
        private void ApplyCategoryTextures(global::System.Collections.Generic.Dictionary<global::System.String, global::UnityEngine.Texture2D> textures, global::System.Object[] parameters)
        {
            global::System.Collections.Generic.Dictionary<global::System.String, global::Handlers.LinkedNode> categoriesByTexture = parameters[0] as global::System.Collections.Generic.Dictionary<global::System.String, global::Handlers.LinkedNode>;
            foreach (global::System.Collections.Generic.KeyValuePair<global::System.String, global::UnityEngine.Texture2D> entry in textures)
            {
                // Each returned key must be one requested in PopulateCategories; an unknown key
                // throws KeyNotFoundException.
                global::Handlers.LinkedNode category = categoriesByTexture[entry.Key];
                // Guards against categories with no recorded button, so a texture for such a
                // category is ignored.
                if (this.buttonsByCategory.ContainsKey(category))
                {
                    global::UnityEngine.Transform button = this.buttonsByCategory[category].transform;
                    UITexture[] foundTextures = global::Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<UITexture>(button, true);
                    // The filter delegate is created once and then reused on later callbacks and
                    // by other instances.
                    if (null == textureFilter)
                    {
                        textureFilter = new global::System.Func<UITexture, global::System.Boolean>(IsNamedTexture);
                    }

                    global::System.Collections.Generic.IEnumerable<UITexture> namedTextures = global::Algorithms.Enumerables.H<UITexture>(foundTextures, textureFilter);
                    foreach (UITexture texture in namedTextures)
                    {
                        // Every texture matched by the name check in this button gets the same
                        // image, then is resized to the image's pixel size.
                        texture.mainTexture = entry.Value;
                        global::Life.Unity.Utility.UnityUIHelper.MakePixelPerfect(texture.transform);
                    }
                }
            }

            // Clearing the pending request before raising completion leaves the dialogue with no
            // request outstanding when listeners react.
            this.pendingTextureRequest = null;
            this.RaiseLoadCompleted();
        }

        /// <summary>
        /// Handler given to every bound category container; it forwards the payload unchanged
        /// through RaiseTrigger, so listeners on this dialogue receive container events without
        /// subscribing to each container.
        /// </summary>
        [global::System.Reflection.ObfuscationAttribute(Exclude = true)]
        private void HandleCategoryContainerEvent(global::System.Object sender, global::Game2.PayloadEventArgs args)
        {
            this.RaiseTrigger(args);
        }

        private static global::System.Boolean IsNamedGrid(UIRepositionGrid grid)
        {
            // Exact, case-sensitive comparison of the GameObject name with GridName.
            return grid.name == GridName;
        }

        private static global::System.Boolean IsNamedTexture(UITexture texture)
        {
            // Exact, case-sensitive comparison with TextureName; textureFilter wraps this method.
            return texture.name == TextureName;
        }
    }

    /// <summary>
    /// Base for components that adjust an existing offer-to-tag map. The string for each offer is
    /// the tag picked so far, and subclasses overwrite it.
    /// </summary>
    public abstract class DialogueShopOfferCustomizerBase : global::UnityEngine.MonoBehaviour
    {
        protected DialogueShopOfferCustomizerBase()
        {
        }

        /// <summary>
        /// Implementations write new tags into the offers dictionary passed in; the presenter gives
        /// access to game context and store data for decisions that need it.
        /// </summary>
        public abstract void Customize(global::System.Collections.Generic.Dictionary<global::Nodes.Unit, global::System.String> offers, global::App.Actions.ContactPresenter presenter);
    }

    public abstract partial class DialogueShopOfferCustomizerOfferIdBase : global::ApplicationViewMonoBehaviour.DialogueShopOfferCustomizerBase
    {
        /// <summary>
        /// OfferStates paired with Tags, built on the first ResolveOfferTag call and reused
        /// afterwards. Later edits to the arrays are not seen.
        /// </summary>
        private global::System.Collections.Generic.Dictionary<global::Archive.EffectTable, global::System.String> offerStateTags;

        public global::Archive.EffectTable[] OfferStates;

        public global::System.String[] Tags;

        public global::System.Int32[] DefinitionIDs;

        public override void Customize(global::System.Collections.Generic.Dictionary<global::Nodes.Unit, global::System.String> offers, global::App.Actions.ContactPresenter presenter)
        {
            // Only entries accepted by A, which checks the bonus Id against DefinitionIDs, are
            // retagged; the others keep their tag.
            foreach (global::System.Collections.Generic.KeyValuePair<global::Nodes.Unit, global::System.String> entry in global::Algorithms.Enumerables.I(global::Algorithms.Enumerables.H(offers, new global::System.Func<global::System.Collections.Generic.KeyValuePair<global::Nodes.Unit, global::System.String>, global::System.Boolean>(this.A))))
            {
                // The current tag is passed as the fallback, so an offer whose state has no mapped
                // tag keeps it.
                offers[entry.Key] = this.ResolveOfferTag(entry.Key, entry.Value);
            }
        }

        private global::System.Boolean A(global::System.Collections.Generic.KeyValuePair<global::Nodes.Unit, global::System.String> entry)
        {
            // Matches the bonus definition Id against the DefinitionIDs entries.
            return global::Algorithms.Enumerables.A(this.DefinitionIDs, (global::System.Int32)((global::Core.ModelEntity)entry.Key.GetBonus()).Id);
        }

        private global::System.String ResolveOfferTag(global::Nodes.Unit offer, global::System.String fallback)
        {
            // Lazy build: pairs run up to the shorter array. With three OfferStates and two Tags,
            // the third state gets no tag. A repeated state makes Add throw ArgumentException.
            if (null == this.offerStateTags)
            {
                this.offerStateTags = new global::System.Collections.Generic.Dictionary<global::Archive.EffectTable, global::System.String>();
                for (global::System.Int32 i = 0; i < global::UnityEngine.Mathf.Min(this.OfferStates.Length, this.Tags.Length); i++)
                {
                    this.offerStateTags.Add(this.OfferStates[i], this.Tags[i]);
                }
            }

            // Lookup uses the offer's state from GetParent; GetParent is called twice, once to
            // test and once to read.
            if (this.offerStateTags.ContainsKey(offer.GetParent()))
            {
                return this.offerStateTags[offer.GetParent()];
            }

            return fallback;
        }
    }

    /// <summary>
    /// Puts one fixed Tag on every offer whose bonus Label appears in PaymentIdentifier.
    /// </summary>
    public abstract class DialogueShopOfferCustomizerPaymentIdentifierBase : global::ApplicationViewMonoBehaviour.DialogueShopOfferCustomizerBase
    {
        public global::System.String[] PaymentIdentifier;

        public global::System.String Tag;

        public override void Customize(global::System.Collections.Generic.Dictionary<global::Nodes.Unit, global::System.String> offers, global::App.Actions.ContactPresenter presenter)
        {
            foreach (global::System.Collections.Generic.KeyValuePair<global::Nodes.Unit, global::System.String> entry in global::Algorithms.Enumerables.I(global::Algorithms.Enumerables.H(offers, new global::System.Func<global::System.Collections.Generic.KeyValuePair<global::Nodes.Unit, global::System.String>, global::System.Boolean>(this.MatchesPaymentIdentifier))))
            {
                // Every matching offer gets the same Tag, replacing any earlier tag.
                offers[entry.Key] = this.Tag;
            }
        }

        /// <summary>
        /// Passes the PaymentIdentifier array and the bonus Label to Enumerables.A; the Label is
        /// the string used to match.
        /// </summary>
        private global::System.Boolean MatchesPaymentIdentifier(global::System.Collections.Generic.KeyValuePair<global::Nodes.Unit, global::System.String> entry)
        {
            return global::Algorithms.Enumerables.A(this.PaymentIdentifier, entry.Key.GetBonus().Label);
        }
    }

    /// <summary>
    /// Marks offers as locked when they cost the tile building while the required building is
    /// absent.
    /// </summary>
    public abstract class DialogueShopOfferCustomizerTileObjectBase : global::ApplicationViewMonoBehaviour.DialogueShopOfferCustomizerBase
    {
        /// <summary>
        /// Handle of the building that must exist before tile offers unlock; it is checked against
        /// tag parents and path-node footprints.
        /// </summary>
        private const global::System.UInt32 RequiredBuildingId = 5620u;
        /// <summary>
        /// Handle of the tile building; it is used both to find the matching secondary cost node
        /// and to look up its statistics record.
        /// </summary>
        private const global::System.UInt32 TileBuildingId = 5655u;
        public global::System.String LockedTag;
        /// <summary>
        /// Every key is visited and its current tag is passed as the fallback, so offers that are
        /// not locked keep their tag.
        /// </summary>
        public override void Customize(global::System.Collections.Generic.Dictionary<global::Nodes.Unit, global::System.String> offers, global::App.Actions.ContactPresenter presenter)
        {
            foreach (global::Nodes.Unit offer in global::Algorithms.Enumerables.I(offers.Keys))
            {
                offers[offer] = this.ApplyTileLock(offer, offers[offer], presenter);
            }
        }

        /// <summary>
        /// Returns LockedTag only when all of these hold: the bonus owner is a Block, the bonus has
        /// a tile-building cost node, the tile statistics record is missing or non-positive, no tag
        /// entry refers to the required building, and that building has a non-empty Description.
        /// </summary>
        private global::System.String ApplyTileLock(global::Nodes.Unit offer, global::System.String fallback, global::App.Actions.ContactPresenter presenter)
        {
            global::Handlers.Block block = offer.GetBonus().GetOwner() as global::Handlers.Block;
            // Offers whose bonus owner is not a Block cannot carry the tile requirement and keep
            // their tag.
            if (null == block)
            {
                return fallback;
            }

            // The cost node is picked through IsTileBuilding, so only a tile-building node with a
            // positive cost counts.
            global::Handlers.CostedNode tileCost = global::Algorithms.Enumerables.C(offer.GetBonus().GetSecondaryNodes(), new global::System.Func<global::Handlers.CostedNode, global::System.Boolean>(IsTileBuilding));
            if (null != tileCost)
            {
                global::Nodes.StatisticsRecord record = ((Configuration.TrackerBase)presenter).Context().Pages().GetByHandle(TileBuildingId);
                // A missing record or a GetParent value of 0 or below sends the offer on to the
                // required-building check; a positive value skips it.
                if (null == record || 0L >= record.GetParent())
                {
                    // An entry counts as built when its parent Id is RequiredBuildingId or any of
                    // its path nodes has a footprint with that Id.
                    global::System.Boolean built = global::Algorithms.Enumerables.a(((Configuration.TrackerBase)presenter).Context().Tags(), new global::System.Func<global::AnimationData.PrimaryItem, global::System.Boolean>(entry => entry.GetParent().Id == RequiredBuildingId
                        || global::Algorithms.Enumerables.a(entry.GetPathNodes(), new global::System.Func<global::Nodes.MapItem, global::System.Boolean>(child => child.GetFootprint().Id == RequiredBuildingId))));
                    if (!built)
                    {
                        global::Handlers.Block requiredBuilding = ((Configuration.TrackerBase)presenter).Store().Section13().Find(RequiredBuildingId);
                        // With the building not present, the lock tag is used only if the
                        // building's store entry has a Description; an empty one leaves the tag
                        // unchanged.
                        if (!global::System.String.IsNullOrEmpty(requiredBuilding.Description))
                        {
                            return this.LockedTag;
                        }

                        return fallback;
                    }
                }
            }

            return fallback;
        }

        /// <summary>
        /// A cost node matches when its owner Id is TileBuildingId and ComputeCost with quantity 1
        /// and factor 1f is above zero. A zero-cost tile node does not count.
        /// </summary>
        private static global::System.Boolean IsTileBuilding(global::Handlers.CostedNode cost)
        {
            return cost.GetOwner().Id == TileBuildingId && 0L < cost.ComputeCost((global::System.UInt16)1, 1f);
        }
    }

    /// <summary>
    /// Replaces the tag of VIP-state offers that have an NPC quest link once the owner's
    /// requirements for key jJ are met.
    /// </summary>
    public abstract class DialogueShopOfferCustomizerVipBase : global::ApplicationViewMonoBehaviour.DialogueShopOfferCustomizerBase
    {
        /// <summary>
        /// Tag given to a matching offer once its owner meets requirements for ShortcutKey.jJ in
        /// the presenter's context.
        /// </summary>
        public global::System.String NoRequiredNpcQuestTag;
        public override void Customize(global::System.Collections.Generic.Dictionary<global::Nodes.Unit, global::System.String> offers, global::App.Actions.ContactPresenter presenter)
        {
            // Only offers accepted by NeedsNpcQuestTag reach ResolveNpcQuestTag.
            foreach (global::System.Collections.Generic.KeyValuePair<global::Nodes.Unit, global::System.String> entry in global::Algorithms.Enumerables.I(global::Algorithms.Enumerables.H(offers, new global::System.Func<global::System.Collections.Generic.KeyValuePair<global::Nodes.Unit, global::System.String>, global::System.Boolean>(this.NeedsNpcQuestTag))))
            {
                offers[entry.Key] = this.ResolveNpcQuestTag(entry.Key, entry.Value, presenter);
            }
        }

        private global::System.String ResolveNpcQuestTag(global::Nodes.Unit offer, global::System.String fallback, global::App.Actions.ContactPresenter presenter)
        {
            // MeetsRequirements is evaluated against the presenter's context with just the jJ key;
            // a false result leaves the tag unchanged.
            if (offer.GetBonus().GetOwner().MeetsRequirements(((Configuration.TrackerBase)presenter).Context(), new global::Core.ShortcutKey[]
            {
                global::Core.ShortcutKey.jJ
            }))
            {
                return this.NoRequiredNpcQuestTag;
            }

            return fallback;
        }

        private global::System.Boolean HasRequiredNpcQuest(global::Nodes.Unit offer)
        {
            // True if at least one linked node of the bonus owner has a target whose Category is
            // ShortcutKey.je.
            return (from query in offer.GetBonus().GetOwner().GetLinkedNodes() where query.Targets().Any(item => item.Category == global::Core.ShortcutKey.je) select (query)).Any();
        }

        private global::System.Boolean NeedsNpcQuestTag(global::System.Collections.Generic.KeyValuePair<global::Nodes.Unit, global::System.String> entry)
        {
            // The state check comes first, so the linked-node search only runs for offers in state
            // mW.
            return entry.Key.GetParent() == global::Archive.EffectTable.mW && this.HasRequiredNpcQuest(entry.Key);
        }
    }

    /// <summary>
    /// Turns a set of offers into a map from offer to tag using the offer state. Offers with no
    /// mapped state are dropped from the result.
    /// </summary>
    public abstract class DialogueShopFilterDefaultBase : global::UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Presenter stored by SetContext; nothing in these filter classes reads it.
        /// </summary>
        protected global::App.Actions.ContactPresenter shopContext;

        /// <summary>
        /// OfferStates paired with Tags, built lazily in FilterOffersByState and kept for the life
        /// of the component.
        /// </summary>
        protected global::System.Collections.Generic.Dictionary<global::Archive.EffectTable, global::System.String> stateTagMap;

        public global::Archive.EffectTable[] OfferStates;

        public global::System.String[] Tags;

        /// <summary>
        /// Category display names this filter handles, matched by MatchesCategory.
        /// </summary>
        public global::System.String[] SupportedCategories;
        /// <summary>
        /// The default ignores context and tags only by state; subclasses can pre-filter offers and
        /// then call this.
        /// </summary>
        public virtual global::System.Collections.Generic.Dictionary<global::Nodes.Unit, global::System.String> FilterOffers(global::System.Collections.Generic.IEnumerable<global::Nodes.Unit> offers, global::Core.ObjectContext context)
        {
            return this.FilterOffersByState(offers);
        }

        /// <summary>
        /// Returns true on the first SupportedCategories entry equal to the category DisplayName
        /// under String.Compare, which is culture-sensitive and case-sensitive. An empty array
        /// gives false.
        /// </summary>
        public global::System.Boolean MatchesCategory(global::Handlers.LinkedNode category)
        {
            foreach (global::System.String supported in from s in this.SupportedCategories where 0 == global::System.String.Compare(s, category.DisplayName) select (s))
            {
                return true;
            }

            return false;
        }

        public void SetContext(global::App.Actions.ContactPresenter presenter)
        {
            this.shopContext = presenter;
        }

        /// <summary>
        /// Returns a new dictionary, so callers and customizers can change it without touching the
        /// input sequence.
        /// </summary>
        protected global::System.Collections.Generic.Dictionary<global::Nodes.Unit, global::System.String> FilterOffersByState(global::System.Collections.Generic.IEnumerable<global::Nodes.Unit> offers)
        {
            if (null == this.stateTagMap)
            {
                this.stateTagMap = new global::System.Collections.Generic.Dictionary<global::Archive.EffectTable, global::System.String>();
                // Pairs up to the shorter array; a repeated state throws ArgumentException from
                // Add on first use.
                for (global::System.Int32 i = 0; i < global::UnityEngine.Mathf.Min(this.OfferStates.Length, this.Tags.Length); i++)
                {
                    this.stateTagMap.Add(this.OfferStates[i], this.Tags[i]);
                }
            }

            global::System.Collections.Generic.Dictionary<global::Nodes.Unit, global::System.String> taggedOffers = new global::System.Collections.Generic.Dictionary<global::Nodes.Unit, global::System.String>();
            foreach (global::Nodes.Unit offer in offers)
            {
                // An offer whose state has no tag is left out rather than given an empty tag.
                if (this.stateTagMap.ContainsKey(offer.GetParent()))
                {
                    // The same offer appearing twice in the input makes Add throw
                    // ArgumentException.
                    taggedOffers.Add(offer, this.stateTagMap[offer.GetParent()]);
                }
            }

            return taggedOffers;
        }
    }

    /// <summary>
    /// Drops plain offers that duplicate a certificate offer of the same owner, then tags the rest
    /// by state.
    /// </summary>
    public abstract class DialogueShopFilterCertificateBase : global::ApplicationViewMonoBehaviour.DialogueShopFilterDefaultBase
    {
        public override global::System.Collections.Generic.Dictionary<global::Nodes.Unit, global::System.String> FilterOffers(global::System.Collections.Generic.IEnumerable<global::Nodes.Unit> offers, global::Core.ObjectContext context)
        {
            // Accepted offers keep their input order before going to base.FilterOffers.
            global::System.Collections.Generic.List<global::Nodes.Unit> acceptedOffers = new global::System.Collections.Generic.List<global::Nodes.Unit>();
            foreach (global::Nodes.Unit offer in offers)
            {
                // Matches an offer with the same bonus owner as the current one whose bonus
                // DisplayName holds the certificate marker, ignoring case. The offers sequence is
                // searched again for every offer, so it must be enumerable more than once.
                global::System.Func<global::Nodes.Unit, global::System.Boolean> isSameCertificate = m => m.GetBonus().GetOwner() == offer.GetBonus().GetOwner()
                                                                               && -1 < m.GetBonus().DisplayName.IndexOf(global::Text2.Messages2.acS(), global::System.StringComparison.OrdinalIgnoreCase);

                global::System.Boolean isCertificate = -1 < offer.GetBonus().DisplayName.IndexOf(global::Text2.Messages2.acS(), global::System.StringComparison.OrdinalIgnoreCase);
                // Only non-certificate offers in state mv are tested; certificate offers and other
                // states are always kept.
                if (!isCertificate && global::Archive.EffectTable.mv == offer.GetParent())
                {
                    global::Nodes.Unit certificateOffer = global::Algorithms.Enumerables.C(offers, isSameCertificate);
                    // Example: owner X has plain offer P in state mv and certificate offer Q in
                    // state mx. P is skipped and Q is kept. If Q were in another state, P would be
                    // kept too.
                    if (null != certificateOffer && global::Archive.EffectTable.mx == certificateOffer.GetParent())
                    {
                        continue;
                    }
                }

                acceptedOffers.Add(offer);
            }

            return base.FilterOffers(acceptedOffers, context);
        }
    }

    /// <summary>
    /// Tile-object dialogue that hands its offer list to trade buttons, offer bridges and child
    /// offer containers.
    /// </summary>
    public abstract class DialogueTileObjectGeneralBase : global::ApplicationViewMonoBehaviour.DialogueTileObjectBase, global::Game2.IAvailableSlotReceiver, global::Game2.IOfferBinder
    {
        /// <summary>
        /// Offer list from SetOfferItems; BindButtonEvents and BindOfferButtons read it, so it must
        /// be set before AssignFacade or InitializeChildren.
        /// </summary>
        private global::System.Collections.Generic.IEnumerable<global::Nodes.Unit> offerItems2;
        /// <summary>
        /// Offer list from Show, passed on to each child container's IOfferBinder.
        /// </summary>
        private global::System.Collections.Generic.IEnumerable<global::Nodes.Unit> tabOfferItems;

        public global::LifeViewMonoBehaviour.DialogueBase[] OfferItemsContainers;
        /// <summary>
        /// Buttons are bound before base.AssignFacade. Load-started is raised before the containers
        /// are filled and children are processed.
        /// </summary>
        public override void AssignFacade(global::App.Actions.ContactPresenter facade)
        {
            this.BindButtonEvents();
            base.AssignFacade(facade);
            this.RaiseLoadStarted();
            this.ActivateOfferContainers();
            this.ProcessChildren();
        }

        /// <summary>
        /// Child containers are released first, then the offer list is cleared; tabOfferItems is
        /// left in place.
        /// </summary>
        public override void ReleaseChildren()
        {
            foreach (global::LifeViewMonoBehaviour.DialogueBase container in this.OfferItemsContainers)
            {
                container.ReleaseChildren();
            }

            this.offerItems2 = null;
            base.ReleaseChildren();
        }

        public void SetOfferItems(global::System.Collections.Generic.IEnumerable<global::Nodes.Unit> offers)
        {
            this.offerItems2 = offers;
        }

        public void Show(global::System.Collections.Generic.IEnumerable<global::Nodes.Unit> offers)
        {
            this.tabOfferItems = offers;
        }

        /// <summary>
        /// Both IOfferBinder members route to Show, and the IAvailableSlotReceiver member routes to
        /// SetOfferItems, so this dialogue can itself serve as a child container of another.
        /// </summary>
        void global::Game2.IOfferBinder.A(global::System.Collections.Generic.IEnumerable<global::Nodes.Unit> offers) { this.Show(offers); }
        void global::Game2.IOfferBinder.SetOffers(global::System.Collections.Generic.IEnumerable<global::Nodes.Unit> offers) { this.Show(offers); }
        void global::Game2.IAvailableSlotReceiver.a(global::System.Collections.Generic.IEnumerable<global::Nodes.Unit> offers) { this.SetOfferItems(offers); }

        /// <summary>
        /// Repeats the button binding from AssignFacade, adds the offer bridges, then initializes
        /// each container before the base class.
        /// </summary>
        public override void InitializeChildren()
        {
            this.BindButtonEvents();
            this.BindOfferButtons();
            this.ActivateOfferContainers();
            foreach (global::LifeViewMonoBehaviour.DialogueBase container in this.OfferItemsContainers)
            {
                container.InitializeChildren();
            }

            base.InitializeChildren();
        }

        /// <summary>
        /// Gives each trade-click button one offer, in order, and fills detail fields for each
        /// qualifying offer.
        /// </summary>
        private void BindButtonEvents()
        {
            global::LifeViewMonoBehaviour.ButtonCustomEventBase[] buttons = global::Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<global::LifeViewMonoBehaviour.ButtonCustomEventBase>(this.gameObject, true);
            // A single enumerator is shared across the loop, so each trade button receives at most
            // one offer.
            global::System.Collections.Generic.IEnumerator<global::LifeViewMonoBehaviour.ButtonCustomEventBase> tradeButtons = (from o in buttons
                                                          where o.OnClickEvent == global::Game2.ButtonAction.TradeClick
                                                          select o).GetEnumerator();
            global::System.Int32 index = 0;
            // Only offers whose bonus Category is JN are visited; a null offerItems2 makes the
            // query throw.
            foreach (global::Nodes.Unit offer in from o in this.offerItems2
                                 where o.GetBonus().Category == global::Core.ShortcutKey.JN
                                 select o)
            {
                // The index counts every JN offer, including those skipped below. For offers [S1
                // state my, S2 other state, S3 state mw], details keys 1 and 3 are filled, and the
                // first two trade buttons get S1 and S3.
                global::System.String detailsKey = global::Text2.Messages2.aEt() + (index += 1) + global::Text2.Messages2.cU();
                if (offer.GetParent() == global::Archive.EffectTable.my || offer.GetParent() == global::Archive.EffectTable.mw)
                {
                    // When the trade buttons run out, later offers get no button but still have
                    // their details filled.
                    if (tradeButtons.MoveNext())
                    {
                        tradeButtons.Current.ObjectParameter = offer;
                    }

                    // The owner is cast to Block; a non-Block owner is passed on as null.
                    this.FillDetails(offer.GetBonus().GetOwner() as global::Handlers.Block, detailsKey);
                }
            }
        }

        private void BindOfferButtons()
        {
            global::LifeViewMonoBehaviour.ButtonCustomEventOfferBridgeBase[] bridges = global::Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<global::LifeViewMonoBehaviour.ButtonCustomEventOfferBridgeBase>(this.gameObject, true);
            foreach (global::LifeViewMonoBehaviour.ButtonCustomEventOfferBridgeBase bridge in bridges)
            {
                // A bridge with a family filter gets an offer chosen by checking the filter
                // against the event code of the bonus Category. A bridge without a filter gets an
                // offer chosen from the whole list.
                if (0 < bridge.OfferFamiliesFilter.Length)
                {
                    bridge.GetCustomEventButton().ObjectParameter = global::Algorithms.Enumerables.C(this.offerItems2, o => global::Algorithms.Enumerables.A(bridge.OfferFamiliesFilter, global::Game2.EventCodes.ToEventCode(o.GetBonus().Category)));
                }
                else
                {
                    bridge.GetCustomEventButton().ObjectParameter = global::Algorithms.Enumerables.D(this.offerItems2);
                }
            }
        }

        /// <summary>
        /// Shows containers when offers exist and hides them otherwise; each container is added to
        /// the child dialogues either way.
        /// </summary>
        private void ActivateOfferContainers()
        {
            global::System.Boolean hasOffers = 0 < global::Algorithms.Enumerables.B(this.offerItems2);
            foreach (global::LifeViewMonoBehaviour.DialogueBase container in this.OfferItemsContainers)
            {
                if (hasOffers)
                {
                    // Containers implementing the receiver or binder interfaces get both offer
                    // lists before being shown.
                    global::Game2.IAvailableSlotReceiver slotReceiver = container.GetRequiredComponent<global::Game2.IAvailableSlotReceiver>(true);
                    if (slotReceiver != null)
                    {
                        slotReceiver.SetOfferItems(this.offerItems2);
                    }

                    global::Game2.IOfferBinder offerBinder = container.GetRequiredComponent<global::Game2.IOfferBinder>(true);
                    if (offerBinder != null)
                    {
                        offerBinder.Show(this.tabOfferItems);
                    }

                    container.gameObject.SetActive(true);
                }
                else
                {
                    container.gameObject.SetActive(false);
                }

                ((global::LifeViewMonoBehaviour.DialogueBase)this).GetChildDialogues().Add(container);
            }
        }
    }

    public abstract class DialogueHarvestBuildingLevelTabContainerBase : global::LifeViewMonoBehaviour.DialogueBase, global::App.Scenes.IEnumerableHandler
    {
        /// <summary>
        /// Level set by SetHarvestLevel; BindLevelData throws if it is missing.
        /// </summary>
        private global::Nodes.SceneNode harvestLevel;

        public global::UnityEngine.GameObject LockedItem;
        /// <summary>
        /// Request dropped in ReleaseChildren after ReadLine(true) is called on it.
        /// </summary>
        private global::App.Threading.IStreamReader pendingRequest;

        public global::UnityEngine.GameObject SelectedItem;
        public global::UnityEngine.GameObject UnselectedItem;

        /// <summary>
        /// Level data is bound before base.AssignFacade, so SetHarvestLevel must come first.
        /// Load-started is paired with RaiseLoadCompleted in NotifyFinished.
        /// </summary>
        public override void AssignFacade(global::App.Actions.ContactPresenter facade)
        {
            this.BindLevelData();
            base.AssignFacade(facade);
            this.RaiseLoadStarted();
            this.ProcessChildren();
        }

        /// <summary>
        /// The request is handled before the level is cleared, so nothing holds the old level once
        /// release returns.
        /// </summary>
        public override void ReleaseChildren()
        {
            if (null != this.pendingRequest)
            {
                this.pendingRequest.ReadLine(true);
                this.pendingRequest = null;
            }

            this.harvestLevel = null;
            base.ReleaseChildren();
        }

        /// <summary>
        /// Rebinds the level, then refreshes the panels above each of the three state objects so
        /// their widgets redraw.
        /// </summary>
        public override void InitializeChildren()
        {
            this.BindLevelData();
            global::Life.Unity.Utility.UnityUIHelper.RefreshParentPanels(this.LockedItem);
            global::Life.Unity.Utility.UnityUIHelper.RefreshParentPanels(this.UnselectedItem);
            global::Life.Unity.Utility.UnityUIHelper.RefreshParentPanels(this.SelectedItem);
            base.InitializeChildren();
        }

        /// <summary>
        /// Enumerables.c is applied to the sequence passed in, and the result is stored as the
        /// level.
        /// </summary>
        public void SetHarvestLevel(global::System.Collections.Generic.IEnumerable<global::Nodes.SceneNode> levels)
        {
            this.harvestLevel = global::Algorithms.Enumerables.c(levels);
        }

        [global::System.SerializableAttribute()]
        public enum State
        {
            LOCKED,
            UNSELECTED,
            SELECTED
        }

        /// <summary>
        /// Exactly one of the three state objects ends up active. LOCKED, and any value outside the
        /// enum, falls to the default branch and shows the locked item.
        /// </summary>
        public void SetState(State state)
        {
            global::ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelTabContainerBase.State current = state;
            switch (current)
            {
                case ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelTabContainerBase.State.SELECTED:
                    this.SelectedItem.SetActive(true);
                    this.UnselectedItem.SetActive(false);
                    this.LockedItem.SetActive(false);
                    break;
                case ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelTabContainerBase.State.UNSELECTED:
                    this.SelectedItem.SetActive(false);
                    this.UnselectedItem.SetActive(true);
                    this.LockedItem.SetActive(false);
                    break;
                default:
                    this.SelectedItem.SetActive(false);
                    this.UnselectedItem.SetActive(false);
                    this.LockedItem.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// Completion is raised before the base notification, closing the load started in
        /// AssignFacade.
        /// </summary>
        protected override void NotifyFinished()
        {
            this.RaiseLoadCompleted();
            base.NotifyFinished();
        }

        /// <summary>
        /// Requires SetHarvestLevel beforehand; otherwise it throws NullReferenceException with the
        /// type name in the message.
        /// </summary>
        private void BindLevelData()
        {
            if (null == this.harvestLevel)
            {
                throw new global::System.NullReferenceException(this.GetType().Name + global::Text2.Messages2.acu());
            }

            global::System.Action<global::UnityEngine.GameObject> bindButtons = this.BindButtonLevel;
            // The level number and the multiplier of the owner entry go into the property bag
            // under fixed keys for bound UI to read.
            this.GetPropertyBag().SetValue(global::Text2.Messages2.fI(), this.harvestLevel.Level);
            this.GetPropertyBag().SetValue(global::Text2.Messages2.LY(), global::Algorithms.Enumerables.c(this.harvestLevel.GetOwner()).Multiplier);
            // All three state objects get their buttons bound, so whichever one SetState shows
            // already carries the level.
            bindButtons(this.LockedItem);
            bindButtons(this.UnselectedItem);
            bindButtons(this.SelectedItem);
            global::LifeViewMonoBehaviour.WidgetSpriteBase[] sprites = global::Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<global::LifeViewMonoBehaviour.WidgetSpriteBase>(this.gameObject, true);
            foreach (global::LifeViewMonoBehaviour.WidgetSpriteBase sprite in sprites)
            {
                // Every sprite widget under this object gets the same single sprite name, taken
                // from the owner's parent DisplayName.
                sprite.SetSprites(new[]
                {
                    global::Algorithms.Enumerables.c(this.harvestLevel.GetOwner()).GetParent().DisplayName
                });
            }

            this.OnLevelBound();
        }

        private void OnLevelBound()
        {
        }

        /// <summary>
        /// Stores the level as ObjectParameter on every custom-event button under the item, so a
        /// click passes that level along.
        /// </summary>
        private void BindButtonLevel(global::UnityEngine.GameObject item)
        {
            global::LifeViewMonoBehaviour.ButtonCustomEventBase[] buttons = global::Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<global::LifeViewMonoBehaviour.ButtonCustomEventBase>(item, true);
            foreach (global::LifeViewMonoBehaviour.ButtonCustomEventBase button in buttons)
            {
                button.ObjectParameter = this.harvestLevel;
            }
        }
    }

    public abstract partial class DialogueHarvestBuildingLevelsContainerBase : global::LifeViewMonoBehaviour.DialogueBase, global::App.Scenes.IEntityHandler, global::Hud.IOfferReceiver
    {
        /// <summary>
        /// Level definitions held until ReleaseChildren clears them.
        /// </summary>
        private global::System.Collections.Generic.IEnumerable<global::Nodes.SceneNode> definitions2;

        /// <summary>
        /// Building chosen by Show from map items; a match that is not a TimedNode leaves it null.
        /// </summary>
        private global::AnimationData.TimedNode building;

        /// <summary>
        /// Level chosen by Show from plain objects; a match that is not a SceneNode leaves it null.
        /// </summary>
        private global::Nodes.SceneNode currentLevel;

        /// <summary>
        /// Request dropped in ReleaseChildren after ReadLine(true) is called on it.
        /// </summary>
        private global::App.Threading.IStreamReader levelRequest;

        /// <summary>
        /// Cached IsBuildingJob delegate, created on the first call to Show with map items and
        /// shared by all instances.
        /// </summary>
        private static global::System.Func<global::Nodes.MapItem, global::System.Boolean> selectedLevelFilter;

        /// <summary>
        /// Cached IsDefinitionObject delegate, created on the first call to Show with objects and
        /// shared by all instances.
        /// </summary>
        private static global::System.Func<global::System.Object, global::System.Boolean> levelObjectFilter;

        private static global::System.Comparison<global::AnimationData.TimedNode> buildingComparer;

        private static global::System.Func<global::Models.Component2, global::System.Boolean> definitionFilter;

        /// <summary>
        /// Template for one level tab.
        /// </summary>
        public global::LifeViewMonoBehaviour.DialogueBase ItemPrefab;

        /// <summary>
        /// Grid holding the level tabs; ReleaseChildren releases and destroys its children.
        /// </summary>
        public UIRepositionGrid ItemsGrid;

        /// <summary>
        /// Prefabs are hidden and tabs rebuilt before base.AssignFacade; load-started is paired
        /// with RaiseLoadCompleted in NotifyFinished.
        /// </summary>
        public override void AssignFacade(global::App.Actions.ContactPresenter facade)
        {
            this.HidePrefabs();
            this.RebuildTabs();
            base.AssignFacade(facade);
            this.RaiseLoadStarted();
            this.ProcessChildren();
        }

        public override void ReleaseChildren()
        {
            if (null != this.levelRequest)
            {
                this.levelRequest.ReadLine(true);
                this.levelRequest = null;
            }

            if (null != this.levelTabs)
            {
                this.levelTabs.Clear();
            }

            // Each grid child must carry a level tab container, whose own release drops its level
            // and request before the children are destroyed.
            for (global::System.Int32 i = 0; i < this.ItemsGrid.transform.childCount; i++)
            {
                global::Life.Unity.Utility.UnityComponentHelper.FindComponent<global::ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelTabContainerBase>(this.ItemsGrid.transform.GetChild(i), true).ReleaseChildren();
            }

            // The children are destroyed only after all of them have been released, so no tab is
            // released after it is gone.
            this.ItemsGrid.DestroyChildren();
            this.definitions2 = null;
            this.building = null;
            this.currentLevel = null;
            base.ReleaseChildren();
        }

        public override void InitializeChildren()
        {
            this.RebuildTabs();
            // Refreshes the panel of the first widget found under the grid so the rebuilt tabs
            // redraw; a grid without widgets or panel is skipped.
            UIWidget widget = this.ItemsGrid.GetComponentInChildren<UIWidget>();
            if (null != widget && null != widget.panel)
            {
                widget.panel.Refresh();
            }

            base.InitializeChildren();
        }

        public void Show(global::System.Collections.Generic.IEnumerable<global::Nodes.MapItem> items)
        {
            if (null == selectedLevelFilter)
            {
                selectedLevelFilter = new global::System.Func<global::Nodes.MapItem, global::System.Boolean>(IsBuildingJob);
            }

            // The as-cast gives null when the selected item is not a TimedNode, so the building
            // stays unset rather than throwing.
            this.building = global::Algorithms.Enumerables.b(items, selectedLevelFilter) as global::AnimationData.TimedNode;
        }

        public void Show(global::System.Collections.Generic.IEnumerable<global::System.Object> items)
        {
            if (null == levelObjectFilter)
            {
                levelObjectFilter = new global::System.Func<global::System.Object, global::System.Boolean>(IsDefinitionObject);
            }

            this.currentLevel = global::Algorithms.Enumerables.b(items, levelObjectFilter) as global::Nodes.SceneNode;
        }

        /// <summary>
        /// Routes IOfferReceiver calls to the object overload of Show, which picks the current
        /// level.
        /// </summary>
        void global::Hud.IOfferReceiver.A(global::System.Collections.Generic.IEnumerable<global::System.Object> items) { this.Show(items); }

        /// <summary>
        /// Raises load-completed before the base notification, ending the load started in
        /// AssignFacade.
        /// </summary>
        protected override void NotifyFinished()
        {
            this.RaiseLoadCompleted();
            base.NotifyFinished();
        }
    }
}
