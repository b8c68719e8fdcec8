/*
 * Sets its condition by comparing the selected index of ToggleGroup with CompareValue. The check
 * runs when the toggle group raises its state change event, when preloading completes (after
 * restarting the refresh timer), and on each refresh tick.
 */
using System;
using UnityEngine;

public partial class LifeViewMonoBehaviour
{
    public abstract class ConditionToggleValueBase : ConditionBase
    {
        #region Members

        public WidgetToggleGroupBase ToggleGroup;

        public ComparisonType Comparison;

        public int CompareValue;

        #endregion, members

        #region methods

        protected override void Awake()
        {
            // ToggleGroup must be assigned before Awake, because the event subscription
            // dereferences it.
            this.ToggleGroup.StateChangeEvent += OnToggleStateChanged;

            base.Awake();
        }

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

        /// <summary>
        /// Example: selected index 2, CompareValue 1 and GreaterEqual give true, while Lesser would
        /// give false.
        /// </summary>
        protected void CheckCondition()
        {
            if(false == CompareValues(this.ToggleGroup.GetSelectedIndex(), this.CompareValue))
                SetValueFalse();
            else
                SetValueTrue();
        }

        /// <summary>
        /// The event's key and value are ignored; the check rereads the selected index.
        /// </summary>
        private void OnToggleStateChanged(string key, int value)
        {
            CheckCondition();
        }

        /// <summary>
        /// A value that Convert.ToInt64 can't handle makes the result false rather than throwing.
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
        /// The selected index is always the left side, so Greater means the index is above
        /// CompareValue.
        /// </summary>
        private bool CompareOrdered(IComparable left, IComparable right)
        {
            switch(this.Comparison)
            {
                case ComparisonType.Equal: return left.CompareTo(right) == 0;
                case ComparisonType.Unequal:return left.CompareTo(right) != 0;
                case ComparisonType.Greater: return left.CompareTo(right) > 0;
                case ComparisonType.GreaterEqual: return left.CompareTo(right) >= 0;
                case ComparisonType.Lesser: return left.CompareTo(right) < 0;
                case ComparisonType.LesserEqual: return left.CompareTo(right) <= 0;
            }

            // A Comparison outside the enum gives false.
            return false;
        }

        #endregion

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

        #endregion
    }
}
