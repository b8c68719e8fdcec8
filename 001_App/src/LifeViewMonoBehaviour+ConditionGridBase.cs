/*
 * Decides the condition from how many direct children the Grid's transform has, and checks this
 * only when preloading completes; with no Grid set, no state is stored at all.
 */
using Life.Unity.Utility;
using UnityEngine;

public partial class LifeViewMonoBehaviour
{
    public abstract class ConditionGridBase : ConditionBase
    {
        public UIRepositionGrid Grid;
        public int ChildCountMin = -1;
        public int ChildCountMax = -1;

        protected override void HandlePreloadComplete(object sender, System.EventArgs arguments)
        {
            if(null != this.Grid)
            {
                // A negative bound counts as unset, so the default of -1 turns it off.
                bool isMinValid = -1 < this.ChildCountMin;
                bool isMaxValid = -1 < this.ChildCountMax;

                // Both bounds are inclusive: with min 2 and max 4, three children give true and
                // five give false.
                if(true == isMinValid && true == isMaxValid)
                {
                    if(this.Grid.transform.childCount >= this.ChildCountMin && this.Grid.transform.childCount <= this.ChildCountMax)
                        this.SetValueTrue();
                    else
                        this.SetValueFalse();
                }
                else if(true == isMinValid)
                {
                    if(this.Grid.transform.childCount >= this.ChildCountMin)
                        this.SetValueTrue();
                    else
                        this.SetValueFalse();
                }
                else if(true == isMaxValid)
                {
                    if(this.Grid.transform.childCount <= this.ChildCountMax)
                        this.SetValueTrue();
                    else
                        this.SetValueFalse();
                }
                else
                {
                    // With neither bound set, the condition is always false.
                    this.SetValueFalse();
                }
            }
        }
    }
}
