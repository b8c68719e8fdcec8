/*
 * Fills a scrollable grid with one row per visible quest. SetQuests supplies the list.
 * AssignFacade then builds a tag-to-prefab map from the grid's UIPrefab once, creates the rows
 * sorted by display name, and signals load start and completion. Each row's
 * DialogueQuestContainerBase is bound to its quest and given this dialogue's facade, and
 * ReleaseChildren releases those containers before destroying the rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using App.Scenes;
using App.Actions;
using Nodes;
using Core;

using Life.Unity.Utility;

public partial class ApplicationViewMonoBehaviour {
    public abstract class DialogueQuestBookBase : LifeViewMonoBehaviour.DialogueBase, IListHandler {
        #region Variables Declaration
        public UIRepositionGrid ItemsGrid;
        #endregion

        /// <summary>
        /// Set by SetQuests; it must be non-null before AssignFacade, because GetContentItems
        /// enumerates it.
        /// </summary>
        private List<TimedRecord> questItems;
        /// <summary>
        /// Built on the first AssignFacade and then kept, so later calls reuse the same prefabs.
        /// </summary>
        private Dictionary<String, GameObject> prefabsByTag;
        /// <summary>
        /// Static cache of the sort-key delegate, shared by all instances.
        /// </summary>
        private static Func<TimedRecord, String> questTagSelector;

        #region Methods
        public override void AssignFacade(ContactPresenter context) {
            base.AssignFacade(context);

            if (null == prefabsByTag) {
                prefabsByTag = new Dictionary<String, GameObject>();

                UIPrefab uiPrefab = UnityComponentHelper.FindComponent<UIPrefab>(ItemsGrid, true);
                String[] tags = uiPrefab.Tags;
                GameObject[] prefabs = uiPrefab.Prefabs;
                UnityUIHelper.HidePrefabs(prefabs);

                // Tags and prefabs pair by index up to the shorter array, so 3 tags and 2 prefabs
                // give 2 entries; a repeated tag makes Dictionary.Add throw.
                for (int i = 0; i < Mathf.Min(tags.Length, prefabs.Length); ++i) {
                    prefabsByTag.Add(tags[i], prefabs[i]);
                }
            }

            GetContentItems();
            RaiseLoadStarted();
            RaiseLoadCompleted();
        }

        public override void ReleaseChildren() {
            // Each child is expected to carry a DialogueQuestContainerBase, which is released
            // before DestroyChildren removes the rows.
            for (int i = 0; i < ItemsGrid.transform.childCount; ++i) {
                UnityComponentHelper.FindComponent<DialogueQuestContainerBase>(ItemsGrid.transform.GetChild(i), true).ReleaseChildren();
            }

            ItemsGrid.DestroyChildren();
            base.ReleaseChildren();
        }

        public void SetQuests(List<TimedRecord> quests)
        {
            questItems = quests;
        }

        /// <summary>
        /// Creates rows in DisplayName order for the three handled quest kinds, each from the
        /// prefab registered under that kind's tag; any other kind is skipped.
        /// </summary>
        protected new void GetContentItems() {
            Int32 lineCounter = 0;
            GameObject prefab = null;

            if (null == questTagSelector) {
                questTagSelector = GetQuestTag;
            }

            foreach (TimedRecord item in questItems.OrderBy(questTagSelector)) {
                Boolean? firstFlag = item.GetContainer().IsHidden;

                // A quest is skipped when IsHidden is true and IsLocked is false or null. A null or false
                // IsHidden never skips.
                if (firstFlag.GetValueOrDefault() && firstFlag.HasValue) {
                    Boolean? secondFlag = item.GetContainer().IsLocked;

                    if (!secondFlag.GetValueOrDefault() || !secondFlag.HasValue) {
                        continue;
                    }
                }

                String name;

                // lineCounter is pre-incremented only when a row is made, so names run 1, 2, 3
                // across all kinds and skipped quests use no number. A tag missing from
                // prefabsByTag throws KeyNotFoundException.
                switch (item.GetKind()) {
                    case Quality.ii:
                        prefab = prefabsByTag[Text2.Messages2.acN()];
                        name = string.Format(Text2.Messages2.acn(), ++lineCounter);
                        break;

                    case Quality.iH:
                        prefab = prefabsByTag[Text2.Messages2.acO()];
                        name = string.Format(Text2.Messages2.aco(), ++lineCounter);
                        break;

                    case Quality.iI:
                        prefab = prefabsByTag[Text2.Messages2.acP()];
                        name = string.Format(Text2.Messages2.acp(), ++lineCounter);
                        break;

                    default:
                        continue;
                }

                GameObject go = UnityUIHelper.CreateChild(ItemsGrid.gameObject, prefab, false);
                go.name = name;

                DialogueQuestContainerBase questContainer = UnityGameObjectHelper.FindComponent<DialogueQuestContainerBase>(go.gameObject, true);
                questContainer.BindQuest(item);
                questContainer.AssignFacade(GetFacade());

                // Every sprite widget in the row gets the quest's display name as its single
                // sprite.
                foreach (LifeViewMonoBehaviour.WidgetSpriteBase widgetSprites in UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetSpriteBase>(questContainer, true)) {
                    widgetSprites.SetSprites(new string[] { item.GetContainer().DisplayName });
                }

                go.SetActive(true);
            }

            // Layout and the scroll reset run once, after all rows exist; the reset expects a
            // UIScrollView somewhere under this object.
            ItemsGrid.Reposition();

            UnityGameObjectHelper.FindComponentRecursively<UIScrollView>(gameObject, true).ResetPosition();
        }

        private static String GetQuestTag(TimedRecord quest) {
            return quest.GetContainer().DisplayName;
        }
		#endregion
	}
}
