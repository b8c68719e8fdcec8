/*
 * Declares the serialized grids and prefabs, the level-up record, the scroll helper and the
 * delegate caches of a level-up reward view.
 */
using System;

using Core;
using Sessions;
using Handlers;
using Models;
using Life.Unity.Utility;

using Nodes;

using UnityEngine;

public partial class ApplicationViewMonoBehaviour {
	public abstract partial class DialogueRewardLevelUpBase : LifeViewMonoBehaviour.DialogueBase {
		#region Variables Declaration
		public UIRepositionGrid ItemsGrid;
		public GameObject ItemPrefab;
		public UIRepositionGrid UnlockedItemsGrid;
		public GameObject UnlockedItemPrefab;

		private GroupRecord LevelUpData;

		private UnityUIHelper.ResetScrollViewHelper scrollHelper;

		/// <summary>
		/// Static, so each of these delegates is shared by every instance.
		/// </summary>
		private static Func<MappedEntry, bool> ItemFilter;
		private static Func<RequirementNode, NodeId> ItemKeySelector;
		private static Func<RequirementNode, ShortcutKey> ItemTypeSelector;
		private static Func<Component2, bool> ItemMatchPredicate;
		#endregion
	}
}
