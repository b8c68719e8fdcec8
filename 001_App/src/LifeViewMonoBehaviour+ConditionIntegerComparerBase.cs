/*
 * Compares an integer read from merged property data with either a fixed CompareValue or a second
 * property, and sets the condition from the result. CheckCondition runs when preloading completes,
 * which restarts the refresh timer, and again on each refresh tick from Update.
 */
using System;
using Core;

public partial class LifeViewMonoBehaviour
{
    public abstract class ConditionIntegerComparerBase : ConditionBase
    {
        #region Members

        public string PropertyName;

        public ComparisonType Comparison;

        public int CompareValue;

        public string ComparePropertyName;

        #endregion, members

        #region Methods

        private void Update()
        {
            if(null != this.GetPreloader() && ConsumeRefreshTick())
                this.CheckCondition();
        }

        protected override void HandlePreloadComplete(object sender, EventArgs arguments)
        {
            ResetRefreshTimer();

            this.CheckCondition();
        }

        protected void CheckCondition()
        {
            // An empty PropertyName leaves the state untouched.
            if (false == string.IsNullOrEmpty(this.PropertyName))
            {
                // Lookups see the preloader's property bag and the tracker cache's settings as one
                // bag.
                PropertyBag data = new PropertyBag(new PropertyBag[]
                {
                    this.GetPreloader().GetPropertyBag(), ((Configuration.TrackerBase)this.GetPreloader().GetFacade()).Cache().GetSettings()
                });

                object compare;

                // A named compare property takes precedence over CompareValue.
                if(false == string.IsNullOrEmpty(this.ComparePropertyName))
                    compare = data.GetValue(this.ComparePropertyName);
                else
                    compare = CompareValue;

                object original = data.GetValue(this.PropertyName);

                // A missing property makes the condition false; otherwise its string form is
                // parsed, so a stored "12" compares as 12.
                if(null == original || false == CompareValues(original.ToString(), compare))
                    SetValueFalse();
                else
                    SetValueTrue();
            }
        }

        /// <summary>
        /// Both sides go through Convert.ToInt64, and a value that can't convert, such as "abc",
        /// makes the comparison false instead of throwing; a null compare value converts to 0.
        /// </summary>
        private bool CompareValues(object original, object compare)
        {
            try
            {
                return CompareOrdered((IComparable)Convert.ToInt64(original), (IComparable)Convert.ToInt64(compare));
            }
            catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The property value is on the left: with a value of 7, CompareValue 5 and Greater, the
        /// result is true.
        /// </summary>
        private bool CompareOrdered(IComparable left, IComparable right)
        {
            switch(this.Comparison)
            {
                case ComparisonType.Equal: return left.CompareTo(right) == 0;
                case ComparisonType.Unequal:return left.CompareTo(right) != 0;
                case ComparisonType.Greater:return left.CompareTo(right) > 0;
                case ComparisonType.GreaterEqual:return left.CompareTo(right) >= 0;
                case ComparisonType.Lesser:return left.CompareTo(right) < 0;
                case ComparisonType.LesserEqual:return left.CompareTo(right) <= 0;
            }

            return false;
        }

        #endregion, methods

        #region inner types

        public enum ComparisonType
        {
            Equal,
            Unequal,
            Greater,
            Lesser,
            GreaterEqual,
            LesserEqual
        }

        #endregion, inner types
    }
}
