using System.Collections.Generic;
using System.Linq;
using Life.Model;
using UnityEngine;
using Core;
using Handlers;
using Models;

public partial class ApplicationViewMonoBehaviour
{
	/// <summary>
	/// Dialogue shop category filter default base.
	/// </summary>
	public abstract class DialogueShopCategoryFilterDefaultBase : MonoBehaviour
	{
		/// <summary>
		/// The states.
		/// </summary>
		public State[] States;

		/// <summary>
		/// The tags.
		/// </summary>
		public string[] Tags;

		/// <summary>
		/// The supported category asset names.
		/// </summary>
		public string[] SupportedCategoryAssetNames;

		/// <summary>
		/// The state dictionary.
		/// </summary>
		private Dictionary<State, string> stateTags;

		/// <summary>
		/// Tags the specified categories.
		/// </summary>
		/// <returns>The tag.</returns>
		/// <param name="categories">Categories.</param>
		/// <param name="slot">Slot.</param>
		/// <param name="context">Context.</param>
		public virtual Dictionary<LinkedNode, string> FilterCategories(IEnumerable<LinkedNode> categories, Slot slot, ObjectContext context)
		{
			return this.BuildFilteredCategories(categories, slot, context);
		}
		
		/// <summary>
		/// Tags the core.
		/// </summary>
		/// <returns>The core.</returns>
		/// <param name="categories">Categories.</param>
		/// <param name="slot">Slot.</param>
		/// <param name="context">Context.</param>
		protected Dictionary<LinkedNode, string> BuildFilteredCategories(IEnumerable<LinkedNode> categories, Slot slot, ObjectContext context)
		{
			// The lookup is built once, on first use, so later changes to States or Tags are
			// ignored. Entries pair by index up to the shorter array: 3 states and 2 tags give 2
			// entries. A duplicate state throws in Add.
			if(null == stateTags)
			{
				stateTags = new Dictionary<State, string>();
				for(int i = 0; i < Mathf.Min(this.States.Length, this.Tags.Length); i++)
				{
					stateTags.Add(this.States[i], this.Tags[i]);
				}
			}
			
			Dictionary<LinkedNode, string> categoryTags = new Dictionary<LinkedNode, string>();
			State currentState;
			foreach(LinkedNode shopCategory in categories)
			{
				// Categories whose display name is not listed never appear in the result.
				if(this.SupportedCategoryAssetNames.Contains(shopCategory.DisplayName))
				{
					// The requirement check comes first, so a category failing both checks is
					// tagged NoRequirements.
					if(!shopCategory.MeetsRequirements(context, new ShortcutKey[0]))
					{
						currentState = State.NoRequirements;
					}
					else if(!shopCategory.IsReachableFrom(slot, context))
					{
						currentState = State.NoOffers;
					}
					else
					{
						currentState = State.OK;
					}
					// States without a tag leave their categories out of the result.
					if(this.stateTags.ContainsKey(currentState))
					{
						// A category that appears twice in the input throws in Add.
						categoryTags.Add(shopCategory, this.stateTags[currentState]);	
					}
				}
			}
			return categoryTags;
		}
		
		/// <summary>
		/// State of a category
		/// </summary>
		[System.Serializable]
		public enum State
		{
			/// <summary>
			/// A category without restrictions
			/// </summary>
			OK,
			
			/// <summary>
			/// A category which has requirements left
			/// </summary>
			NoRequirements,
			
			/// <summary>
			/// A category which has no items at all
			/// </summary>
			NoOffers
		}
	}
}
