/*
 * Builds the contents of a resource prompt from the keyed entries in dataByKey. A RequirementNode
 * under the aEG key selects one of three layouts: a single category row, one row per offer, or no
 * rows. It then sets CategoryObjects, OffersObjects and OthersObjects so that one group is active.
 * Each created row goes through RegisterDialogue, which activates it, records it as a child and
 * fills any nested icon container that has no content yet with the row's definition. Without a
 * definition Refresh builds nothing and only logs an error, and any exception inside it is logged
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Hud;
using Nodes;
using Sessions;
using Core;
using Handlers;

using Life.Unity.Utility;

public partial class ApplicationViewMonoBehaviour {
    public abstract partial class DialoguePromptResourceInfoBase : LifeViewMonoBehaviour.DialoguePromptBase, IResourceHolder {
        #region Variables Declaration
        /// <summary>
        /// Rows registered by RegisterDialogue, kept here as well as in GetChildDialogues(); the
        /// nested icon containers go only to GetChildDialogues().
        /// </summary>
        private List<LifeViewMonoBehaviour.DialogueBase> childDialogues = new List<LifeViewMonoBehaviour.DialogueBase>();
        #endregion

        #region Methods
        private void Refresh() {
            try {
                // The `as` cast leaves definition null when the entry is not a RequirementNode,
                // which sends control to the error-logging branch below instead of throwing.
                RequirementNode definition = dataByKey[Text2.Messages2.aEG()] as RequirementNode;

                // With no definition nothing is built; this branch only picks which error to log,
                // depending on whether an offer list is present under the aCq key.
                if (null == definition) {
                    if (dataByKey.ContainsKey(Text2.Messages2.aCq())) {
                        IEnumerable<Unit> offers = dataByKey[Text2.Messages2.aCq()] as IEnumerable<Unit>;
                        if (null != offers) {
                            // The message starts from aEg and appends the Di separator and the
                            // bonus Id of each offer, so two offers give aEg + Di + id1 + Di +
                            // id2.
                            string message = Text2.Messages2.aEg();

                            foreach (Unit offer in offers) {
                                message = string.Concat(message, Text2.Messages2.Di(), offer.GetBonus().Id);
                            }

                            Log.Error(Text2.Messages2.aEH(), message);
                        }
                        else {
                            Log.Error(Text2.Messages2.aEH(), Text2.Messages2.aEh());
                        }
                    }
                    else {
                        Log.Error(Text2.Messages2.aEH(), Text2.Messages2.aEI());
                    }
                }
                else {
                    // With a definition, the first key found decides the layout: aEi gives one
                    // category row, else aEK gives one row per offer, else only OthersObjects is
                    // shown.
                    if (dataByKey.ContainsKey(Text2.Messages2.aEi())) {
                        LinkedNode category = dataByKey[Text2.Messages2.aEi()] as LinkedNode;

                        if (null == category) {
                            Log.Error(Text2.Messages2.aEH(), Text2.Messages2.aEJ());
                        }

                        // The row is created under ItemsGrid from PrefabCategory, and then its
                        // DialogueShopCategoryContainerBase is looked up so the category can be
                        // bound to it.
                        DialogueShopCategoryContainerBase categoryContainer = UnityGameObjectHelper.FindComponent<DialogueShopCategoryContainerBase>(UnityUIHelper.CreateChild(ItemsGrid, PrefabCategory, false), true);

                        if (null == categoryContainer) {
                            Log.Error(Text2.Messages2.aEH(), Text2.Messages2.aEj());
                        }

                        categoryContainer.BindCategory(category);
                        RegisterDialogue(categoryContainer, category);
                        CategoryObjects.SetActive(true);
                        OffersObjects.SetActive(false);
                        OthersObjects.SetActive(false);
                    }
                    else if (dataByKey.ContainsKey(Text2.Messages2.aEK())) {
                        IEnumerable<Unit> offers = dataByKey[Text2.Messages2.aEK()] as IEnumerable<Unit>;
                        if (null == offers) {
                            Log.Error(Text2.Messages2.aEH(), Text2.Messages2.aEk());
                        }

                        // index numbers the offer rows from 0 in enumeration order, so the third
                        // offer's row is named from the Gz format with 2.
                        int index = 0;
                        foreach (Unit offer in offers) {
                            DialogueShopOfferContainerBase offerContainer = UnityGameObjectHelper.FindComponent<DialogueShopOfferContainerBase>(UnityUIHelper.CreateChild(ItemsGrid, ItemPrefab, false), true);

                            if (null == offerContainer) {
                                Log.Error(Text2.Messages2.aEH(), Text2.Messages2.aEL());
                            }

                            offerContainer.name = string.Format(Text2.Messages2.Gz(), index++);
                            offerContainer.SetupOfferCharges(offer);
                            RegisterDialogue(offerContainer, offer.GetBonus());
                        }

                        CategoryObjects.SetActive(false);
                        OffersObjects.SetActive(true);
                        OthersObjects.SetActive(false);
                    }
                    else {
                        CategoryObjects.SetActive(false);
                        OffersObjects.SetActive(false);
                        OthersObjects.SetActive(true);
                    }

                    // The title property is set from the definition in all three layouts, after
                    // the rows exist.
                    GetPropertyBag().SetValue(Text2.Messages2.Gx(), PlaceholderExtensions.ToPlaceholder(definition.Description, null));

                    // Repositioning runs last so the grid lays out every row just added; it is
                    // skipped when ItemsGrid has no UIRepositionGrid.
                    UIRepositionGrid grid = UnityComponentHelper.FindComponent<UIRepositionGrid>(ItemsGrid, true);
                    if (null != grid) {
                        grid.Reposition();
                    }
                }
            }
            catch (Exception exception) {
                // Every exception in Refresh ends here: a null dataByKey gets its own message, and
                // anything else is logged with the exception itself.
                if (null == dataByKey) {
                    Log.Error(Text2.Messages2.aEH(), Text2.Messages2.aEl());
                }
                else {
                    Log.Error(Text2.Messages2.aEH(), exception);
                }
            }
        }

        /// <summary>
        /// Activates a new row and records it in both child lists. Each nested icon container whose
        /// GetContentItems() is still null receives the row's definition through CollectViewData
        /// and is added as a child too, while containers that already hold content are left alone.
        /// </summary>
        private void RegisterDialogue(LifeViewMonoBehaviour.DialogueBase dialogue, RequirementNode definition) {
            dialogue.gameObject.SetActive(true);
            childDialogues.Add(dialogue);
            GetChildDialogues().Add(dialogue);
            LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase[] iconContainers = UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>(dialogue, true);

            // The predicate is created on first use and kept in emptyIconFilter for later calls.
            if (null == emptyIconFilter) {
                emptyIconFilter = IsIconMissing;
            }

            IEnumerable<LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase> missingIcons = iconContainers.Where(emptyIconFilter);
            foreach (LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase iconContainer in missingIcons) {
                iconContainer.CollectViewData(definition);
                GetChildDialogues().Add(iconContainer);
            }
        }

        /// <summary>
        /// True for an icon container with no content yet, which makes it eligible for the row's
        /// definition.
        /// </summary>
        private static bool IsIconMissing(LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase iconContainer) {
            return null == iconContainer.GetContentItems();
        }
        #endregion
    }
}
