/*
 * Sets its condition by comparing DefinitionIds against the category definitions of the nearest
 * DialogueBase above this object. The check runs once when preloading completes, which also
 * restarts the refresh timer, and again on each refresh tick from Update.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Handlers;
using Life.Unity.Utility;

public partial class LifeViewMonoBehaviour
{
    public abstract class ConditionContainsCategoryBase : ConditionBase
    {
        public ComparisonType Comparison;

        public int[] DefinitionIds;

        /// <summary>
        /// While GetPreloader returns null, the check is skipped, so nothing is evaluated before a
        /// preloader exists.
        /// </summary>
        private void Update()
        {
            if(null != this.GetPreloader() && ConsumeRefreshTick())
                this.CheckCategory();
        }

        protected override void HandlePreloadComplete(object sender, EventArgs arguments)
        {
            ResetRefreshTimer();

            this.CheckCategory();
        }

        protected void CheckCategory()
        {
            if(HasMatchingCategories())
                this.SetValueTrue();
            else
                this.SetValueFalse();
        }

        /// <summary>
        /// Example: DefinitionIds {3, 5} against categories with ids 3 and 7 gives one match, so
        /// ContainsAny is true while ContainsNone and ContainsAll are false.
        /// </summary>
        private bool HasMatchingCategories()
        {
            DialogueBase dialogue = UnityGameObjectHelper.FindParentComponent<DialogueBase>(this.gameObject, true);

            // With no dialogue found, the result is false for every comparison, ContainsNone
            // included.
            if(null == dialogue)
                return false;

            //get all categories of the dialogue
            ICollection<LinkedNode> categoryDefinitions = dialogue.GetCategoryDefinitions();

            //all category definition ids applicable by this condition found in dialogue data
            IEnumerable<int> definitionIds = this.DefinitionIds.Where
            (
                (id) => categoryDefinitions.Any((category)=> category.Id == id)
            );

            //calculate comparison
            switch(this.Comparison)
            {
                // Each Count() call reruns the lazy filter over the current categories.
                case ConditionContainsCategoryBase.ComparisonType.ContainsNone:
                    return 0 == definitionIds.Count();

                case ConditionContainsCategoryBase.ComparisonType.ContainsAny:
                    return 0 < definitionIds.Count();

                case ConditionContainsCategoryBase.ComparisonType.ContainsAll:
                    // True only when the match count equals the DefinitionIds count. Each
                    // DefinitionIds entry counts on its own, so a repeated id counts twice.
                    return this.DefinitionIds.Length == definitionIds.Count();
            }

            return false;
        }

        #region inner types

        public enum ComparisonType
        {
            ContainsNone,
            ContainsAll,
            ContainsAny
        }

        #endregion
    }
}
