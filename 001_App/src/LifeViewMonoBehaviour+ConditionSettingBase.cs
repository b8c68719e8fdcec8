/*
 * Sets its condition from whether the AppContext reports the chosen Setting as still at its
 * default, checked when preloading completes or when Refresh is called.
 */
using System;

public partial class LifeViewMonoBehaviour
{
    public abstract class ConditionSettingBase : ConditionBase
    {
        public Life.Model.Setting Setting;
        public ComparisonType Comparison;

        protected override void HandlePreloadComplete(object sender, EventArgs arguments)
        {
            this.Refresh();
        }

        public override void Refresh()
        {
            base.Refresh();

            // A Comparison outside both cases leaves result false.
            bool result = false;

            switch(this.Comparison)
            {
                case ComparisonType.IsNotDefault:
                    result = false == this.GetPreloader().GetFacade().AppContext().IsDefault(this.Setting);
                break;
                
                case ComparisonType.IsDefault:
                    result = this.GetPreloader().GetFacade().AppContext().IsDefault(this.Setting);
                break;
            }

            // Calling through base runs ConditionBase's setters even if a subclass overrides them.
            if(false == result)
                base.SetValueFalse();
            else
                base.SetValueTrue();
        }

        #region inner types

        public enum ComparisonType
        {
            IsNotDefault,
            IsDefault
        }

        #endregion
    }
}
