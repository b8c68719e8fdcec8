/*
 * Concrete tutorial steps that pick map items or shop entries by definition id and drive the
 * shared TutorialStep helpers. Several steps filter the group members of their definition by state
 * on Activate, show hints on them and register item ids and UI sections with
 * TutorialConditionBase; their Deactivate hides the hints and calls GetPreloader. Steps with an
 * event handler show or hide hints again as items change state, and a flag or stored array decides
 * which items a later call touches. QuestBookStep removes exactly the ids and section it added,
 * while ItemNotifyStep only sends replace requests and undoes nothing.
 */
using System.Collections.Generic;
using Algorithms;
using App.Actions;
using App.Scenes;
using Archive;
using Commands;
using Common2;
using Core;
using Handlers;
using Messages;
using Models;
using Nodes;
using Sessions;
using Text2;

namespace TutorialSteps
{
    /// <summary>
    /// Highlights idle items of one definition and registers that id and the crafting popup's
    /// produce button section.
    /// </summary>
    internal class CraftingProduceStep : TutorialStep
    {
        private readonly DefinitionId definitionId;
        /// <summary>
        /// Set once by Deactivate and never cleared, so OnEvent cannot bring hints back after the
        /// step ends.
        /// </summary>
        private bool isDeactivated;

        internal CraftingProduceStep(TutorialManager context, DefinitionId definitionId)
            : base(context)
        {
            this.definitionId = definitionId;
        }

        internal override void Activate()
        {
            ShowHighlights();
        }

        internal override void Deactivate()
        {
            isDeactivated = true;

            // Hides the hint on every group member whatever its state, because items that were
            // Idle when shown may have changed state since.
            MapItem[] items = Enumerables.ToArray(PrimaryDataService.Labels().GetGroupMembers((uint)definitionId, false));
            SetItemsHighlight(false, items);

            ApplicationViewMonoBehaviour.TutorialConditionBase.GetPreloader();
        }

        internal void OnEvent(StyleApplied eventData)
        {
            // Another item of this definition entering Producing re-runs ShowHighlights, which
            // picks the members that are still Idle. The item that started producing gets no hint
            // from this call.
            if (!isDeactivated &&
                ((ModelEntity)eventData.Element.GetFootprint()).Id == (uint)definitionId &&
                eventData.Element.GetNode() == ErrorCode.Producing)
            {
                ShowHighlights();
            }
        }

        private void ShowHighlights()
        {
            ICollection<MapItem> candidates = PrimaryDataService.Labels().GetGroupMembers((uint)definitionId, false);
            MapItem[] items = Enumerables.ToArray(Enumerables.Where(candidates, candidate => candidate.GetNode() == ErrorCode.Idle));
            SetItemsHighlight(true, items);

            ApplicationViewMonoBehaviour.TutorialConditionBase.AddItemId((uint)definitionId);
            ApplicationViewMonoBehaviour.TutorialConditionBase.AddSections(new[] { ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.CraftingPopupProduceButton });
        }
    }

    /// <summary>
    /// Highlights items of one definition that are UnderConstruction and registers that id and the
    /// construction boost button section.
    /// </summary>
    internal class ConstructionBoostStep : TutorialStep
    {
        protected readonly DefinitionId DefinitionId4;
        /// <summary>
        /// Kept from Activate so Deactivate hides exactly the items it showed, even if their states
        /// change later. It is null before Activate, which SetItemsHighlight ignores.
        /// </summary>
        private MapItem[] highlightedItems;

        internal ConstructionBoostStep(TutorialManager context, DefinitionId definitionId)
            : base(context)
        {
            DefinitionId4 = definitionId;
        }

        internal override void Activate()
        {
            ICollection<MapItem> candidates = PrimaryDataService.Labels().GetGroupMembers((uint)DefinitionId4, false);
            highlightedItems = Enumerables.ToArray(Enumerables.Where(candidates, candidate => candidate.GetNode() == ErrorCode.UnderConstruction));
            SetItemsHighlight(true, highlightedItems);

            ApplicationViewMonoBehaviour.TutorialConditionBase.AddItemId((uint)DefinitionId4);
            ApplicationViewMonoBehaviour.TutorialConditionBase.AddSections(new[] { ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.InfoPopupConstructionBoostButton });
        }

        internal override void Deactivate()
        {
            SetItemsHighlight(false, highlightedItems);

            ApplicationViewMonoBehaviour.TutorialConditionBase.GetPreloader();
        }
    }

    /// <summary>
    /// Same flow as CraftingProduceStep, but it highlights items that are already Producing along
    /// with the producing boost button. Each item of the definition entering Producing therefore
    /// re-runs ShowHighlights and gains a hint.
    /// </summary>
    internal class ProducingBoostStep : TutorialStep
    {
        protected readonly DefinitionId DefinitionId2;
        private bool isDeactivated;

        internal ProducingBoostStep(TutorialManager context, DefinitionId definitionId)
            : base(context)
        {
            DefinitionId2 = definitionId;
        }

        internal override void Activate()
        {
            ShowHighlights();
        }

        internal override void Deactivate()
        {
            isDeactivated = true;

            MapItem[] items = Enumerables.ToArray(PrimaryDataService.Labels().GetGroupMembers((uint)DefinitionId2, false));
            SetItemsHighlight(false, items);

            ApplicationViewMonoBehaviour.TutorialConditionBase.GetPreloader();
        }

        internal void OnEvent(StyleApplied eventData)
        {
            if (!isDeactivated &&
                ((ModelEntity)eventData.Element.GetFootprint()).Id == (uint)DefinitionId2 &&
                eventData.Element.GetNode() == ErrorCode.Producing)
            {
                ShowHighlights();
            }
        }

        private void ShowHighlights()
        {
            ICollection<MapItem> candidates = PrimaryDataService.Labels().GetGroupMembers((uint)DefinitionId2, false);
            MapItem[] items = Enumerables.ToArray(Enumerables.Where(candidates, candidate => candidate.GetNode() == ErrorCode.Producing));
            SetItemsHighlight(true, items);

            ApplicationViewMonoBehaviour.TutorialConditionBase.AddItemId((uint)DefinitionId2);
            ApplicationViewMonoBehaviour.TutorialConditionBase.AddSections(new[] { ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.InfoPopupProducingBoostButton });
        }
    }

    /// <summary>
    /// Shows the shop HUD button and registers the shop popup sections plus category and item ids.
    /// Offers come from explicit definition ids or, when the first id is Unset, from what the
    /// categories can reach.
    /// </summary>
    internal class ShopHighlightStep : TutorialStep
    {
        private readonly List<CategoryId> categoryIds = new List<CategoryId>();
        private readonly List<DefinitionId> definitionIds = new List<DefinitionId>();

        /// <summary>
        /// With an empty params array the definition list stays empty, and any later read of the
        /// primary definition throws ArgumentOutOfRangeException, so callers supply at least one
        /// id.
        /// </summary>
        internal ShopHighlightStep(TutorialManager context, CategoryId categoryId, params DefinitionId[] definitionIds)
            : base(context)
        {
            this.definitionIds.AddRange(definitionIds);
            categoryIds.Add(categoryId);
        }

        internal ShopHighlightStep(TutorialManager context, IEnumerable<CategoryId> categoryIds, IEnumerable<DefinitionId> definitionIds)
            : base(context)
        {
            this.definitionIds.AddRange(definitionIds);
            this.categoryIds.AddRange(categoryIds);
        }

        internal ShopHighlightStep(TutorialManager context, DefinitionId definitionId, params CategoryId[] categoryDefinitionIds)
            : base(context)
        {
            definitionIds.Add(definitionId);
            categoryIds.AddRange(categoryDefinitionIds);
        }

        /// <summary>
        /// Hides the base ObjectContext property within this class and its subclasses. Code here
        /// reaches the data service through base.PrimaryDataService, and the first listed
        /// definition decides how offers are resolved.
        /// </summary>
        protected new DefinitionId PrimaryDataService
        {
            get { return definitionIds[0]; }
        }

        internal override void Activate()
        {
            ShowShopHighlights();
        }

        internal override void Deactivate()
        {
            HideShopHighlight();
        }

        internal void OnStateChanged(StyleApplied eventData)
        {
            // An item of the primary definition entering UnderConstruction hides the shop
            // highlight before Deactivate does.
            if (((ModelEntity)eventData.Element.GetFootprint()).Id == (uint)PrimaryDataService &&
                eventData.Element.GetNode() == ErrorCode.UnderConstruction)
            {
                HideShopHighlight();
            }
        }

        protected void ShowShopHighlights()
        {
            foreach (CategoryId categoryId in categoryIds)
            {
                ApplicationViewMonoBehaviour.TutorialConditionBase.AddCategoryId((uint)categoryId);
            }

            // Unset in first position switches to category resolution, and any explicit ids after
            // it are then not registered.
            if (PrimaryDataService != DefinitionId.Unset)
            {
                foreach (DefinitionId definitionId in definitionIds)
                {
                    ApplicationViewMonoBehaviour.TutorialConditionBase.AddItemId((uint)definitionId);
                }
            }
            else if (categoryIds.Count > 0)
            {
                //
                // Without explicit definitions the offers are resolved from what the categories can provide.
                //
                foreach (CategoryId categoryId in categoryIds)
                {
                    LinkedNode category = base.PrimaryDataService.Store.Section5().Find((uint)categoryId);
                    // Reachability is computed against the manager's GetName() result cast to
                    // RequirementNode. The components of all entries are merged and sent as one
                    // batch request per category.
                    IDictionary<LinkedNode, IEnumerable<Component2>> reachableComponents = category.GetReachabilityMap((RequirementNode)Context.GetName());

                    var components = new List<Component2>();

                    foreach (KeyValuePair<LinkedNode, IEnumerable<Component2>> entry in reachableComponents)
                    {
                        components.AddRange(entry.Value);
                    }

                    ((Context<TutorialManager>)Context).GetTransform().Send(new BatchItemRequest
                    {
                        Items = components,
                        Callback = units =>
                        {
                            foreach (Unit unit in units)
                            {
                                // Only units whose parent is Offer or Package register an id, and
                                // the id registered is that of the unit's bonus owner.
                                if (unit.GetParent() == EffectTable.Offer || unit.GetParent() == EffectTable.Package)
                                {
                                    ApplicationViewMonoBehaviour.TutorialConditionBase.AddItemId(((ModelEntity)unit.GetBonus().GetOwner()).Id);
                                }
                            }
                        }
                    });
                }
            }

            ApplicationViewMonoBehaviour.TutorialConditionBase.AddSections(new[]
            {
                ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.ShopHudButton,
                ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.ShopPopupCategory,
                ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.ShopPopupSubCategory,
                ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.ShopPopupOffer,
                ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.ShopPopupBuyButton
            });
            // Only the HUD button is made visible here. The popup sections above are only
            // registered.
            SetSectionHighlight(true, ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.ShopHudButton);
        }

        protected void HideShopHighlight()
        {
            // OnStateChanged can run this before Deactivate, so both calls may happen for the same
            // step.
            ApplicationViewMonoBehaviour.TutorialConditionBase.GetPreloader();
            SetSectionHighlight(false, ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.ShopHudButton);
        }
    }

    /// <summary>
    /// Highlights items of several definitions that are Idle, Blocked or Producing and registers
    /// their ids and the destruct prompt button.
    /// </summary>
    internal class DestructStep : TutorialStep
    {
        protected readonly DefinitionId[] TargetIds;

        internal DestructStep(TutorialManager context, params DefinitionId[] targetDefinitionIds)
            : base(context)
        {
            TargetIds = targetDefinitionIds;
        }

        internal override void Activate()
        {
            ShowHighlights();
        }

        internal override void Deactivate()
        {
            SetItemsHighlight(false, Enumerables.ToArray(GetTargetItems()));

            ApplicationViewMonoBehaviour.TutorialConditionBase.GetPreloader();
        }

        internal void OnItemDestroyed(StyleApplied eventData)
        {
            // A destroyed item of any target definition hides hints on all target items, including
            // those still standing, because GetTargetItems does not filter by state.
            if (Enumerables.Any(TargetIds, targetId => (uint)targetId == ((ModelEntity)eventData.Element.GetFootprint()).Id) &&
                eventData.Element.GetNode() == ErrorCode.Destroyed)
            {
                IEnumerable<MapItem> items = GetTargetItems();
                SetItemsHighlight(false, Enumerables.ToArray(items));
            }
        }

        private IEnumerable<MapItem> GetTargetItems()
        {
            // Builds a fresh list on every call, appending each target id's group members in
            // order, so each hide uses the current group membership.
            var items = new List<MapItem>();

            foreach (DefinitionId targetId in TargetIds)
            {
                items.AddRange(PrimaryDataService.Labels().GetGroupMembers((uint)targetId, false));
            }

            return items;
        }

        private void ShowHighlights()
        {
            IEnumerable<MapItem> candidates = GetTargetItems();
            MapItem[] items = Enumerables.ToArray(Enumerables.Where(candidates, candidate =>
                candidate.GetNode() == ErrorCode.Idle ||
                candidate.GetNode() == ErrorCode.Blocked ||
                candidate.GetNode() == ErrorCode.Producing));
            SetItemsHighlight(true, items);

            foreach (DefinitionId targetId in TargetIds)
            {
                ApplicationViewMonoBehaviour.TutorialConditionBase.AddItemId((uint)targetId);
            }

            ApplicationViewMonoBehaviour.TutorialConditionBase.AddSections(new[] { ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.PromptDestructButton });
        }
    }

    /// <summary>
    /// Highlights every group member of one definition whatever its state and keeps that array for
    /// Deactivate. Unlike the other item steps it registers no ids or sections.
    /// </summary>
    internal class ItemsHighlightStep : TutorialStep
    {
        protected readonly DefinitionId DefinitionId5;
        private MapItem[] highlightedItems;

        internal ItemsHighlightStep(TutorialManager context, DefinitionId definitionId)
            : base(context)
        {
            DefinitionId5 = definitionId;
        }

        internal override void Activate()
        {
            highlightedItems = Enumerables.ToArray(PrimaryDataService.Labels().GetGroupMembers((uint)DefinitionId5, false));
            SetItemsHighlight(true, highlightedItems);
        }

        internal override void Deactivate()
        {
            SetItemsHighlight(false, highlightedItems);
        }
    }

    internal class SectionHighlightStep : TutorialStep
    {
        private ApplicationViewMonoBehaviour.TutorialConditionBase.UISection section;

        internal SectionHighlightStep(TutorialManager context, ApplicationViewMonoBehaviour.TutorialConditionBase.UISection section)
            : base(context)
        {
            this.section = section;
        }

        internal override void Activate()
        {
            SetSectionHighlight(true, section);
        }

        internal override void Deactivate()
        {
            SetSectionHighlight(false, section);
        }
    }

    /// <summary>
    /// Shows four hints on the item with handle 5185, each with its own name and offset. It
    /// registers their keys, id 3444 and the certificate and offer sections.
    /// </summary>
    internal class CertificateStep : TutorialStep
    {
        private MapItem certificateItem;

        /// <summary>
        /// Each key serves twice: as an item id to register and as a suffix appended to the hint
        /// name. For example, key 3415 gives the name HintName() + "3415" at offset (14, 0, 6). The
        /// values are the hint offsets.
        /// </summary>
        private readonly Dictionary<uint, ClientConfig> hintOffsets = new Dictionary<uint, ClientConfig>
        {
            { 3415u, new ClientConfig(14f, 0f, 6f) },
            { 3416u, new ClientConfig(14f, 0f, -4f) },
            { 3411u, new ClientConfig(4f, 0f, -14f) },
            { 3405u, new ClientConfig(-6f, 0f, -14f) }
        };

        internal CertificateStep(TutorialManager context)
            : base(context)
        {
        }

        internal override void Activate()
        {
            certificateItem = PrimaryDataService.Labels().GetByHandle(5185u);

            foreach (KeyValuePair<uint, ClientConfig> hintOffset in hintOffsets)
            {
                ShowHint(true, certificateItem, Messages2.HintName() + hintOffset.Key, hintOffset.Value);
                ApplicationViewMonoBehaviour.TutorialConditionBase.AddItemId(hintOffset.Key);
            }

            ApplicationViewMonoBehaviour.TutorialConditionBase.AddItemId(3444u);
            ApplicationViewMonoBehaviour.TutorialConditionBase.AddSections(new[]
            {
                ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.PromptCertificateDeficiencyButton,
                ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.PromptOfferBuyButton,
                ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.ShopPopupOffer,
                ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.ShopPopupBuyButton
            });
        }

        internal override void Deactivate()
        {
            ApplicationViewMonoBehaviour.TutorialConditionBase.GetPreloader();

            foreach (KeyValuePair<uint, ClientConfig> hintOffset in hintOffsets)
            {
                // Rebuilds the exact names Activate used, so each hide pairs with its show
                // whatever order the dictionary yields.
                ShowHint(false, certificateItem, Messages2.HintName() + hintOffset.Key, hintOffset.Value);
            }
        }
    }

    /// <summary>
    /// Registers item ids and the quest book item section and shows the quest book HUD button.
    /// Deactivate removes only those ids and that section instead of calling GetPreloader.
    /// </summary>
    internal class QuestBookStep : TutorialStep
    {
        private DefinitionId[] highlightIds;

        internal QuestBookStep(TutorialManager context, params DefinitionId[] highlightIds)
            : base(context)
        {
            this.highlightIds = highlightIds;
        }

        internal override void Activate()
        {
            foreach (DefinitionId highlightId in highlightIds)
            {
                ApplicationViewMonoBehaviour.TutorialConditionBase.AddItemId((uint)highlightId);
            }

            ApplicationViewMonoBehaviour.TutorialConditionBase.AddSections(new[] { ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.QuestBookItem });
            SetSectionHighlight(true, ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.QuestBookHudButton);
        }

        internal override void Deactivate()
        {
            ApplicationViewMonoBehaviour.TutorialConditionBase.RemoveSections(new[] { ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.QuestBookItem });

            foreach (DefinitionId highlightId in highlightIds)
            {
                ApplicationViewMonoBehaviour.TutorialConditionBase.RemoveItemId((uint)highlightId);
            }

            SetSectionHighlight(false, ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.QuestBookHudButton);
        }
    }

    /// <summary>
    /// Sends one ReplaceRequest for each Producing or Idle item of its definition, passing the
    /// item's current state as Options. Deactivate has nothing to undo.
    /// </summary>
    internal sealed class ItemNotifyStep : TutorialStep
    {
        private readonly DefinitionId definitionId;

        internal ItemNotifyStep(TutorialManager context, DefinitionId definitionId)
            : base(context)
        {
            this.definitionId = definitionId;
        }

        internal override void Activate()
        {
            ICollection<MapItem> candidates = PrimaryDataService.Labels().GetGroupMembers((uint)definitionId, false);
            MapItem[] items = Enumerables.ToArray(Enumerables.Where(candidates, candidate =>
                candidate.GetNode() == ErrorCode.Producing ||
                candidate.GetNode() == ErrorCode.Idle));

            foreach (MapItem item in items)
            {
                ((Context<TutorialManager>)Context).GetTransform().Send(new ReplaceRequest { Target = item, Options = item.GetNode() });
            }
        }

        internal override void Deactivate()
        {
        }
    }
}
