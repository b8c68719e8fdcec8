/*
 * Sets its condition from requirement entries in the tracker's store, looked up by DefinitionIds
 * and tested against the tracker context. Refresh runs when preloading completes, after restarting
 * the refresh timer, and again on each refresh tick from Update.
 */
using System;

using Core;
using Handlers;
using Sessions;

public partial class LifeViewMonoBehaviour
{
    public abstract class ConditionRequirementsBase : ConditionBase
    {
        public ComparisonType Comparison;
        public int[] DefinitionIds;

        protected override void HandlePreloadComplete(object sender, EventArgs arguments)
        {
            ResetRefreshTimer();

            this.Refresh();
        }

        public override void Refresh()
        {
            base.Refresh();

            // Because the result starts as true, an empty DefinitionIds list yields true for both
            // comparisons.
            bool result = true;

            switch(this.Comparison)
            {
                // FulfillsAll reads Section1 entries and stops at the first one that isn't met;
                // each test passes an empty key array.
                case ComparisonType.FulfillsAll:
                    foreach(int id in this.DefinitionIds)
                    {
                        RequirementNode requirement = ((Configuration.TrackerBase)this.GetPreloader().GetFacade()).Store().Section1().Find((uint)id);

                        if(false == requirement.MeetsRequirements(((Configuration.TrackerBase)this.GetPreloader().GetFacade()).Context(), new ShortcutKey[0]))
                        {
                            result = false;
                            break;
                        }
                    }
                break;

                // FulfillsNone reads Section8 entries instead, and stops at the first one that is
                // met.
                case ComparisonType.FulfillsNone:
                    foreach(int id in this.DefinitionIds)
                    {
                        Query requirement = ((Configuration.TrackerBase)this.GetPreloader().GetFacade()).Store().Section8().Find((uint)id);

                        if(true == requirement.MeetsRequirements(((Configuration.TrackerBase)this.GetPreloader().GetFacade()).Context(), new ShortcutKey[0]))
                        {
                            result = false;
                            break;
                        }
                    }
                break;
            }

            // Calling through base uses ConditionBase's setters directly, so any overrides of them
            // in subclasses are not run here.
            if(false == result)
                base.SetValueFalse();
            else
                base.SetValueTrue();
        }

        private void Update()
        {
            if(null != this.GetPreloader() && ConsumeRefreshTick())
                this.Refresh();
        }

        #region inner types

        public enum ComparisonType
        {
            FulfillsAll,
            FulfillsNone
        }

        #endregion
    }
}
