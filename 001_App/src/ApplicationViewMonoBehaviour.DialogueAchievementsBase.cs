/*
 * Lists achievements as items once loading finishes. AssignFacade finds the items parent, hides
 * both prefabs and collects scroll views. NotifyFinished builds the list, and ReleaseChildren
 * destroys the created items and resets scrolling, so items exist only between those calls. Each
 * item is made from the finished or unfinished prefab and filled by its own UpdateItem.
 */
using Life.Unity.Utility;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{
    public abstract class DialogueAchievementsBase : LifeViewMonoBehaviour.DialogueBase
    {
        /// <summary>
        /// Template for achievements with at least one unmet threshold.
        /// </summary>
        public ApplicationViewMonoBehaviour.DialogueAchievementItemBase AchievementUnfinishedPrefab;

        /// <summary>
        /// Template for achievements whose thresholds are all met; its parent is also the parent of
        /// every created item.
        /// </summary>
        public ApplicationViewMonoBehaviour.DialogueAchievementItemBase AchievementFinishedPrefab;

        private GameObject itemsParent;

        private IEnumerable<Life.Unity.Utility.UnityUIHelper.ResetScrollViewHelper> scrollViewHelpers;

        /// <summary>
        /// Tracks created items for destruction; Add throws on a repeated record, so populating
        /// again needs a ReleaseChildren in between.
        /// </summary>
        private Dictionary<Nodes.TimedRecord, ApplicationViewMonoBehaviour.DialogueAchievementItemBase> itemsByAchievement = new Dictionary<Nodes.TimedRecord, ApplicationViewMonoBehaviour.DialogueAchievementItemBase>();

        protected DialogueAchievementsBase()
        {
        }

        public override void AssignFacade(App.Actions.ContactPresenter gameDataService)
        {
            if (null == itemsParent)
            {
                itemsParent = ((Component)((Component)AchievementFinishedPrefab).transform.parent).gameObject;
            }
            UnityUIHelper.HidePrefabs(((Component)AchievementFinishedPrefab).gameObject, ((Component)AchievementUnfinishedPrefab).gameObject);
            if (null == this.scrollViewHelpers)
            {
                scrollViewHelpers = UnityUIHelper.ResetScrollViewHelper.CollectScrollViews(base.gameObject, true);
            }
            base.AssignFacade(gameDataService);
            ProcessChildren();
        }

        public override void ReleaseChildren()
        {
            foreach (DialogueAchievementItemBase current in itemsByAchievement.Values)
            {
                UnityEngine.Object.Destroy(((Component)current).gameObject);
            }
            itemsByAchievement.Clear();
            UnityUIHelper.ResetScrollViewHelper.ResetScrollViewHelpers(scrollViewHelpers);
            base.ReleaseChildren();
        }

        protected override void NotifyFinished()
        {
            base.NotifyFinished();
            // Items are built after the base finish step, then load start and completion are
            // raised together.
            PopulateItems();
            RaiseLoadStarted();
            RaiseLoadCompleted();
        }

        private void PopulateItems()
        {
            global::Core.ObjectContext context = ((Configuration.TrackerBase)GetFacade()).Context();
            int index = 0;
            Models.NLListDescriptor39 segments = context.Segments();
            // Keeps only achievement-category containers whose IsHidden is set and false; a null
            // IsHidden excludes the achievement.
            IEnumerable<Nodes.TimedRecord> achievements = ((IEnumerable<Nodes.TimedRecord>)segments).Where((Nodes.TimedRecord o) =>
                global::Core.ShortcutKey.Achievement == ((global::Core.ModelEntity)o.GetContainer()).Category && !o.GetContainer().IsHidden.GetValueOrDefault() && o.GetContainer().IsHidden.HasValue);
            // Items appear in ascending container Score.
            foreach (Nodes.TimedRecord current in achievements.OrderBy((Nodes.TimedRecord o) => ((global::Core.ModelEntity)o.GetContainer()).Score))
            {
                // Achievements without thresholds get no item, since UpdateItem needs at least
                // one.
                if (0 >= current.GetContainer().Materials().Count)
                {
                    continue;
                }
                // flag turns true at the first unmet threshold, so only achievements with every
                // threshold met use the finished prefab.
                bool flag = false;
                foreach (Nodes.GroupRecord threshold in current.GetContainer().Materials())
                {
                    if (!threshold.Evaluate(context, current.GetLength()))
                    {
                        flag = true;
                        break;
                    }
                }
                ApplicationViewMonoBehaviour.DialogueAchievementItemBase dialogueAchievementItemBase = null;
                if (flag)
                {
                    dialogueAchievementItemBase = UnityGameObjectHelper.FindComponent<ApplicationViewMonoBehaviour.DialogueAchievementItemBase>(UnityUIHelper.CreateChild(itemsParent, ((Component)AchievementUnfinishedPrefab).gameObject, false), true);
                }
                else
                {
                    dialogueAchievementItemBase = UnityGameObjectHelper.FindComponent<ApplicationViewMonoBehaviour.DialogueAchievementItemBase>(UnityUIHelper.CreateChild(itemsParent, ((Component)AchievementFinishedPrefab).gameObject, false), true);
                }
                ((UnityEngine.Object)dialogueAchievementItemBase).name = string.Format(Text2.Messages2.aCz(), index++);
                // UpdateItem receives the facade directly, which lets it run before the item's own
                // AssignFacade.
                dialogueAchievementItemBase.UpdateItem(current, GetFacade());
                dialogueAchievementItemBase.AssignFacade(GetFacade());
                ((Component)dialogueAchievementItemBase).gameObject.SetActive(true);
                itemsByAchievement.Add(current, dialogueAchievementItemBase);
            }
        }
    }
}
