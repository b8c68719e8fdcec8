/*
 * Sets its condition from whether one property is null or empty, checked only when preloading
 * completes. The property is looked up in the preloader's property bag merged with the tracker
 * cache settings.
 */
using System;
using Core;

public partial class LifeViewMonoBehaviour
{
    public abstract class ConditionPlaceholderBase : ConditionBase
    {
        public string PropertyName;

        public ComparisonType Comparison;

        protected override void HandlePreloadComplete(object sender, EventArgs arguments)
        {
            // An empty PropertyName leaves the state untouched.
            if(false == string.IsNullOrEmpty(this.PropertyName))
            {
                PropertyBag data = new PropertyBag(new PropertyBag[]
                {
                    this.GetPreloader().GetPropertyBag(), ((Configuration.TrackerBase)this.GetPreloader().GetFacade()).Cache().GetSettings()
                });

                object original = data.GetValue(this.PropertyName);

                bool isMatch = IsComparisonMet(original);

                if(false == isMatch)
                    SetValueFalse();
                else
                    SetValueTrue();
            }
        }

        private bool IsComparisonMet(object original)
        {
            switch(this.Comparison)
            {
                case ComparisonType.IsNull: return(null == original);
                case ComparisonType.IsNotNull: return(null != original);
                // Emptiness tests the value as a string, so a non-string value such as a boxed 42
                // counts as empty even though IsNotNull also holds for it.
                case ComparisonType.IsEmpty: return(string.IsNullOrEmpty(original as string));
                case ComparisonType.IsNotEmpty: return(false == string.IsNullOrEmpty(original as string));
            }

            // A comparison value outside the enum gives false.
            return false;
        }

        #region inner types

        public enum ComparisonType
        {
            IsNotNull,
            IsNull,
            IsEmpty,
            IsNotEmpty
        }

        #endregion
    }
}
