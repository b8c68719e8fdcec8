/*
 * Extends the quest item view with a grid of task rows, one for each entry of the quest's
 * Materials(). Each row's prefab is chosen from the task's state. Its
 * DialogueQuestTaskContainerBase receives a LevelLink built from the quest, the task and the
 * matching reward entry given through SetRewards. AssignFacade hides the five template prefabs and
 * builds the rows, and each RaiseTrigger rebuilds them after the base handling. ReleaseChildren
 * releases each row's container and destroys the rows.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Archive;
using Game2;
using Life.Unity.Utility;
using App.Scenes;
using App.Actions;
using Nodes;

public partial class ApplicationViewMonoBehaviour {
	public abstract class DialogueQuestItemDetailBase : DialogueQuestItemBase, IMapHandler {
		#region Variables Declaration
		public UIRepositionGrid TaskGrid;
		public DialogueQuestTaskContainerBase TaskUncompletedPrefab;
		public DialogueQuestTaskContainerBase TaskUncompletedInactivePrefab;
		public DialogueQuestTaskContainerBase TaskUncompletedAction;
		public DialogueQuestTaskContainerBase TaskUncompletedTakeMeTherePrefab;
		public DialogueQuestTaskContainerBase TaskCompletedPrefab;

		/// <summary>
		/// Optional per-task progress; when it is null or lacks a task, that row's LevelLink gets
		/// null.
		/// </summary>
		private IDictionary<GroupRecord, Unit> rewardsByTask;
		#endregion

		#region Methods
		public override void AssignFacade(ContactPresenter context) {
			base.AssignFacade(context);

			if (null == quest) {
				throw new InvalidOperationException(Text2.Messages2.acq());
			}

			// The templates are hidden before the rows are built, and each clone is activated
			// separately in BuildTaskRows.
			UnityUIHelper.HidePrefabs(new GameObject[] { TaskUncompletedPrefab.gameObject });
			UnityUIHelper.HidePrefabs(new GameObject[] { TaskUncompletedInactivePrefab.gameObject });
			UnityUIHelper.HidePrefabs(new GameObject[] { TaskUncompletedAction.gameObject });
			UnityUIHelper.HidePrefabs(new GameObject[] { TaskUncompletedTakeMeTherePrefab.gameObject });
			UnityUIHelper.HidePrefabs(new GameObject[] { TaskCompletedPrefab.gameObject });

			BuildTaskRows();
			RaiseLoadStarted();
			ProcessChildren();
		}
		
		public void SetRewards(IDictionary<GroupRecord, Unit> data) {
			rewardsByTask = data;
		}

		public override void ReleaseChildren() {
			if (null != TaskGrid) {
				for (int i = 0; i < TaskGrid.transform.childCount; ++i) {
					UnityComponentHelper.FindComponent<DialogueQuestTaskContainerBase>(TaskGrid.transform.GetChild(i), true).ReleaseChildren();
				}

				TaskGrid.DestroyChildren();
			}

			base.ReleaseChildren();
		}

		public override void RaiseTrigger(PayloadEventArgs data) {
			base.RaiseTrigger(data);

			// Every trigger rebuilds the whole grid from the current quest state and then
			// processes the children again.
			BuildTaskRows();
			ProcessChildren();
		}
		
		private void BuildTaskRows() {
			if (null != TaskGrid) {
				// Old rows are destroyed first; with no TaskGrid nothing is built at all.
				TaskGrid.DestroyChildren();

				var questTaskInstances = new List<GameObject>();
				Int32 lineCounter = 0;

				foreach (GroupRecord questLine in quest.GetContainer().Materials()) {
					var progressInfo = null != rewardsByTask && rewardsByTask.ContainsKey(questLine) ? rewardsByTask[questLine] : null;

					GameObject go = CreateTaskRow(questLine, progressInfo);
					// Rows are named with the Gz format and a counter that starts at 0.
					go.name = string.Format(Text2.Messages2.Gz(), lineCounter++);

					LevelLink link = new LevelLink(quest, questLine, progressInfo);
					DialogueQuestTaskContainerBase questComponent = UnityGameObjectHelper.FindComponent<DialogueQuestTaskContainerBase>(go, true);
					questComponent.BindTask(link);
					GetChildDialogues().Add(questComponent);

					go.SetActive(true);

					questTaskInstances.Add(go);
				}

				// Each row's panel is refreshed only after the grid has been laid out.
				TaskGrid.Reposition();

				foreach (var inst in questTaskInstances) {
					var anUIWidget = inst.GetComponentInChildren<UIWidget>();

					if (null != anUIWidget && null != anUIWidget.panel) {
						anUIWidget.panel.Refresh();
					}
				}
			}
		}

		private GameObject CreateTaskRow(GroupRecord line, Unit progressInfo) {
			var context = new LevelLink(quest, line, progressInfo);

			// States are tested in order: completed, then take-me-there, then action or inactive,
			// then plain uncompleted. A task counts as completed when the label set holds its Id,
			// or when quest.GetNode() is true and it evaluates against quest.GetLength(), or when
			// it evaluates against the context's GetTotalBytes(); that last test does not depend
			// on GetNode(). GetFacade() must be a Configuration.TrackerBase, or the cast throws.
			if (quest.GetLabelSet().Contains(line.Id) || (quest.GetNode() && line.Evaluate(((Configuration.TrackerBase)GetFacade()).Context(), quest.GetLength()) || line.Evaluate(((Configuration.TrackerBase)GetFacade()).Context(), ((Configuration.TrackerBase)GetFacade()).Context().GetTotalBytes()))) {
				return UnityUIHelper.CreateChild(TaskGrid.gameObject, TaskCompletedPrefab.gameObject, false);
			}
			else if (HasTaskDetails(line)) {
				return UnityUIHelper.CreateChild(TaskGrid.gameObject, TaskUncompletedTakeMeTherePrefab.gameObject, false);
			}
			else if (context.HasNode()) {
				// Among tasks with a node, the action prefab is used only when the node's parent
				// is EffectTable.my.
				if (EffectTable.my == context.GetNode().GetParent()) {
					return UnityUIHelper.CreateChild(TaskGrid.gameObject, TaskUncompletedAction.gameObject, false);
				}
				else {
					return UnityUIHelper.CreateChild(TaskGrid.gameObject, TaskUncompletedInactivePrefab.gameObject, false);
				}
			}
			else {
				return UnityUIHelper.CreateChild(TaskGrid.gameObject, TaskUncompletedPrefab.gameObject, false);
			}
		}

		/// <summary>
		/// True only when both GetSecondaryNodes() and Children() are non-null.
		/// </summary>
		private Boolean HasTaskDetails(GroupRecord questLine) {
			return null != questLine.GetSecondaryNodes() && null != questLine.Children();
		}
		#endregion
	}
}
