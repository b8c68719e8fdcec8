/*
 * Gives refreshing components a timer: ConsumeRefreshTick, called from Update, reports when
 * refreshInterval seconds have built up.
 */
using UnityEngine;

public partial class LifeViewMonoBehaviour
{
    public abstract partial class RefreshableBase : MonoBehaviour
    {
        #region Members

        #region members protected

        protected float? refreshInterval = null;

        #endregion

        #endregion, members

        #region methods protected

        /// <summary>
        /// A null interval never ticks. The interval is subtracted rather than reset to zero: with
        /// an interval of 0.5, elapsed 0.45 plus 0.1 returns true and leaves 0.05, and one call
        /// reports at most one tick.
        /// </summary>
        protected bool ConsumeRefreshTick()
        {
            if(refreshInterval.HasValue)
            {
                float deltaTime = Time.deltaTime;
                this.elapsed += deltaTime;

                if(this.elapsed >= refreshInterval && refreshInterval.HasValue)
                {
                    this.elapsed -= refreshInterval.Value;

                    return true;
                }
            }

            return false;
        }

        #endregion, methods
    }
}
