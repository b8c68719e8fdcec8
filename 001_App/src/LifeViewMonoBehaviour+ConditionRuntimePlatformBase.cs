/*
 * Sets its condition by checking whether the running platform, Application.platform, appears in
 * Platforms. It is evaluated when preloading completes and again on each refresh tick.
 */
using System;
using System.Linq;
using UnityEngine;

public partial class LifeViewMonoBehaviour
{
    public abstract class ConditionRuntimePlatformBase : ConditionBase
    {
        #region Members

        public ComparisonType Comparison;

        public RuntimePlatform[] Platforms;

        #endregion, members.

        #region Methods

        /// <summary>
        /// Nothing runs until a preloader exists and a refresh tick is due.
        /// </summary>
        private void Update()
        {
            if(this.GetPreloader() != null && ConsumeRefreshTick())
                this.CheckPlatform();
        }

        protected override void HandlePreloadComplete(object sender, EventArgs arguments)
        {
            CheckPlatform();
        }

        /// <summary>
        /// Any is true when the platform is listed and None is true when it isn't; with an empty
        /// Platforms array, Any is false and None is true.
        /// </summary>
        protected void CheckPlatform()
        {
            // A Comparison outside the two cases stores no state.
            switch(Comparison)
            {
                case ComparisonType.Any:
                    if(Platforms.Any(p => p == Application.platform))
                        this.SetValueTrue();
                    else
                        this.SetValueFalse();

                break;

                case ComparisonType.None:
                    if(Platforms.Any(p => p == Application.platform))
                        this.SetValueFalse();
                    else
                        this.SetValueTrue();

                break;
            }
        }

        #endregion, methods

        #region inner types

        public enum ComparisonType
        {
            Any,
            None
        }

        #endregion, inner types
    }
}
