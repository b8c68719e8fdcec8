/*
 * Fills one achievement item. It picks the achievement's current threshold and sets every progress
 * bar to the progress within that threshold. It writes progress, totals and localized texts into
 * the property bag, then creates one reward child per linked reward. The reward root is found on
 * the first call and kept. Numbers must go into the bag before the localized texts that read the
 * bag are built.
 */
using System.Collections.Generic;
using System.Linq;
using Life.Unity.Utility;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{
	public abstract partial class DialogueAchievementItemBase : LifeViewMonoBehaviour.DialogueBase
	{
		private Dictionary<Nodes.TimedRecord, GameObject> itemsByAchievement = new Dictionary<Nodes.TimedRecord, GameObject>();

		protected DialogueAchievementItemBase()
		{
		}

		public void UpdateItem(Nodes.TimedRecord achievement, App.Actions.ContactPresenter gameDataService)
		{
			global::Core.ObjectContext context = ((Configuration.TrackerBase)gameDataService).Context();
			global::Core.Localizer achievementFormatter = ((Configuration.TrackerBase)gameDataService).Cache();
			progressBars = UnityGameObjectHelper.FindComponentsRecursively<UIProgressBar>(base.gameObject, true);
			// Lazily takes RewardPrefab's parent as the root for reward children, only when a
			// prefab is set, and hides the prefab so it stays a template.
			if (null == achievementRoot && null != RewardPrefab)
			{
				achievementRoot = ((Component)((Component)RewardPrefab).transform.parent).gameObject;
				UnityUIHelper.HidePrefabs(((Component)RewardPrefab).gameObject);
			}
			long progress = 0L;
			long total = 0L;
			ICollection<Nodes.GroupRecord> thresholds = achievement.GetContainer().Materials();
			Nodes.GroupRecord achievementThreshold = null;
			Nodes.GroupRecord previousThreshold = null;
			int index = 0;
			// Takes the first threshold whose Evaluate is false, and previousThreshold ends as the
			// last met one before it. The pre-increment makes the last entry win even when met:
			// with three thresholds all met, index reaches 3 on the third, so the third is taken
			// with the second as previous.
			foreach (Nodes.GroupRecord threshold in thresholds)
			{
				if (!threshold.Evaluate(context, achievement.GetLength()) || ++index == thresholds.Count)
				{
					achievementThreshold = threshold;
					break;
				}
				previousThreshold = threshold;
			}
			// The loop leaves this null only for an empty collection, and Last needs at least one
			// element; the achievement list skips achievements without thresholds.
			if (null == achievementThreshold)
			{
				achievementThreshold = thresholds.Last<Nodes.GroupRecord>();
			}
			long currentValue = ((Handlers.Query)achievementThreshold).Evaluate(context, achievement.GetLength());
			// With Limit 97 and a ValueRange target, the value comes from the page cache for the
			// first such target instead of the query's own evaluation.
			if (97u == ((Handlers.Query)achievementThreshold).Limit)
			{
				ICollection<Sessions.RequirementNode> targets = ((Handlers.Query)achievementThreshold).Targets();
				if (targets.Any((Sessions.RequirementNode o) => o is Handlers.ValueRange))
				{
					Handlers.PageCache pageCache = ((Configuration.TrackerBase)gameDataService).Context().Pages();
					currentValue = pageCache.SetHandle(((Handlers.Query)achievementThreshold).Targets().FirstOrDefault((Sessions.RequirementNode o) => o is Handlers.ValueRange) as Handlers.ValueRange);
				}
			}
			total = ((Handlers.Query)achievementThreshold).Minimum;
			progress = currentValue;
			// A previous threshold with a Completed-category target shifts both numbers to this
			// step alone: previous Minimum 10, current Minimum 25 and value 16 give 6 of 15, a bar
			// of 0.4 instead of 0.64.
			if (null != previousThreshold)
			{
				ICollection<Sessions.RequirementNode> previousTargets = ((Handlers.Query)previousThreshold).Targets();
				if (previousTargets.Any((Sessions.RequirementNode o) => global::Core.ShortcutKey.Completed == ((global::Core.ModelEntity)o).Category))
				{
					total -= ((Handlers.Query)previousThreshold).Minimum;
					progress -= ((Handlers.Query)previousThreshold).Minimum;
				}
			}
			foreach (UIProgressBar progressBar in progressBars)
			{
				// A zero total gives an empty bar instead of a division by zero.
				progressBar.value = ((0L != total) ? ((float)progress / (float)total) : 0f);
			}
			index = 0;
			// One empty CustomData entry is written per met threshold; index only advances on met
			// ones, so keys run from suffix 0 with no gaps.
			foreach (Nodes.GroupRecord threshold in thresholds)
			{
				if (threshold.Evaluate(context, achievement.GetLength()))
				{
					CustomData.SetValue(Text2.Messages2.aCV() + index++, string.Empty);
				}
			}
			GetPropertyBag().SetValue(Text2.Messages2.aCv(), progress);
			GetPropertyBag().SetValue(Text2.Messages2.aCW(), total);
			GetPropertyBag().SetValue(Text2.Messages2.aCw(), progress);
			GetPropertyBag().SetValue(Text2.Messages2.aCX(), total);
			GetPropertyBag().SetValue(Text2.Messages2.aCx(), total);
			index = 0;
			// Target descriptions start at suffix 1 because index is pre-incremented.
			foreach (Sessions.RequirementNode target in ((Handlers.Query)achievementThreshold).Targets())
			{
				GetPropertyBag().SetValue(Text2.Messages2.aCY() + ++index, achievementFormatter.Localize(target.Description));
			}
			GetPropertyBag().SetValue(Text2.Messages2.ht(), achievementFormatter.LocalizeWithSettings(((Sessions.RequirementNode)achievementThreshold).Description + Text2.Messages2.aCy(), GetPropertyBag()));
			GetPropertyBag().SetValue(Text2.Messages2.hu(), achievementFormatter.LocalizeWithSettings(((Sessions.RequirementNode)achievementThreshold).Description + Text2.Messages2.aCZ(), GetPropertyBag()));
			if (null != RewardPrefab)
			{
				index = 0;
				// Rewards are created in ascending Score order, each named by position and given
				// its multiplier, parent and the same facade.
				IEnumerable<Handlers.MappedEntry> rewards = achievementThreshold.GetLinkedNodes().OrderBy((Handlers.MappedEntry o) => ((global::Core.ModelEntity)o).Score);
				foreach (Handlers.MappedEntry reward in rewards)
				{
					LifeViewMonoBehaviour.DialoguePromptAmountContainerBase dialoguePromptAmountContainerBase = UnityGameObjectHelper.FindComponent<LifeViewMonoBehaviour.DialoguePromptAmountContainerBase>(UnityUIHelper.CreateChild(achievementRoot, ((Component)RewardPrefab).gameObject, false), true);
					((Object)dialoguePromptAmountContainerBase).name = string.Format(Text2.Messages2.aCz(), index++);
					dialoguePromptAmountContainerBase.SetAmount(reward.Multiplier, reward.GetParent());
					dialoguePromptAmountContainerBase.AssignFacade(gameDataService);
					((Component)dialoguePromptAmountContainerBase).gameObject.SetActive(true);
				}
			}
		}
	}
}
