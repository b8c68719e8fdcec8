using Game2;
using Handlers;
using Nodes;
using Core;
using App.Core;
using App.Actions;

using Life.Unity.Utility;

using System;
using System.Collections.Generic;
using System.Linq;

public partial class ApplicationViewMonoBehaviour {
	/// <summary>
	/// One task row. BindTask must come before AssignFacade.
	/// </summary>
	public abstract class DialogueQuestTaskContainerBase : LifeViewMonoBehaviour.DialogueBase {
		private LevelLink task;
		private static Func<CostedNode.CostSummary, bool> rewardTypeFilter;

		public override void AssignFacade(ContactPresenter context) {
			base.AssignFacade(context);

			GetPropertyBag().SetValue(Text2.Messages2.Gx(), PlaceholderExtensions.ToPlaceholder(task.GetOrigin().Description, null));

			if (task.HasNode()) {
                IEnumerable<CostedNode.CostSummary> summaries = task.GetNode().bindings;

				if (null == rewardTypeFilter) {
					rewardTypeFilter = IsMatchingReward;
				}

				// Uses the first summary whose node passes TypeUtil.Is<ValueRange>; with none, no
				// counts are set.
				var currentSummary = summaries.FirstOrDefault(rewardTypeFilter);
				
				if (null != currentSummary) {
					// The first value is capped at budget: spent 7 with budget 5 sets 5 here and 7
					// below.
					GetPropertyBag().SetValue(Text2.Messages2.acR(), Math.Min(currentSummary.spent, currentSummary.budget));
					GetPropertyBag().SetValue(Text2.Messages2.acr(), currentSummary.spent);

					foreach (var item in UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetSpriteBase>(this, true)) {
						item.SetSprites(new String[] { currentSummary.GetNode().DisplayName });
					}
				}
			}
			else {
				PropertyBag propertyBag = GetPropertyBag();
				string key = Text2.Messages2.aCw();
				GroupRecord origin = task.GetOrigin();
				ObjectContext parent = ((Sessions.MessageBase)task.GetMeta()).GetParent();
				// Accepts is given GetSortValue to score records.
				propertyBag.SetValue(key, origin.Accepts(parent, GetSortValue));
				GetPropertyBag().SetValue(Text2.Messages2.aCX(), task.GetOrigin().Minimum);
			}
			
			LifeViewMonoBehaviour.ButtonCustomEventBase button = UnityGameObjectHelper.FindComponentRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(gameObject, true);
			if (null != button) {
				button.ObjectParameter = task;
			}

			RaiseLoadStarted();
			RaiseLoadCompleted();
		}

		public void BindTask(LevelLink context) {
			task = context;
		}

		private static bool IsMatchingReward(CostedNode.CostSummary summary) {
			return TypeUtil.Is<ValueRange>(summary.GetNode());
		}

        /// <summary>
        /// An inactive record, or a null IsActive, scores long.MinValue. Otherwise it scores the
        /// meta's length when GetNode holds, or else the parent's total bytes.
        /// </summary>
        private Int64 GetSortValue(GroupRecord record) {
            Boolean? isActive = record.IsActive;
            if (!isActive.GetValueOrDefault() || !isActive.HasValue) {
                return long.MinValue;
            }

            if (task.GetMeta().GetNode()) {
                return task.GetMeta().GetLength();
            }

            return task.GetMeta().GetParent().GetTotalBytes();
		}
	}
}
