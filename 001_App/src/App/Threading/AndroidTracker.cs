/*
 * Connects to a Java plugin through Unity's Android bridge and forwards events to it. On Android,
 * the constructor reads the current activity from a static field, gets the plugin from a static
 * factory method and passes it the activity. The plugin is kept only if that call returns true,
 * and a start method is then called on it. Both send methods check the field first, so on other
 * platforms or after a failed setup they do nothing.
 */
namespace App.Threading
{
    using Text2;
    using UnityEngine;

    public sealed class AndroidTracker
    {
        /// <summary>
        /// Null unless the Android setup succeeds. It is not inside a using block, so it lives as
        /// long as this tracker.
        /// </summary>
        private readonly AndroidJavaObject plugin;

        public AndroidTracker()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                using (AndroidJavaClass activityCls = new AndroidJavaClass(Messages2.jp()))
                {
                    using (AndroidJavaObject currentActivity = activityCls.GetStatic<AndroidJavaObject>(Messages2.jQ()))
                    {
                        using (AndroidJavaClass sdkCls = new AndroidJavaClass(Messages2.rZ()))
                        {
                            // A null result leaves the plugin unset and skips the rest of the
                            // setup.
                            this.plugin = sdkCls.CallStatic<AndroidJavaObject>(Messages2.mM(), new object[0]);
                            if (this.plugin != null)
                            {
                                if (this.plugin.Call<bool>(Messages2.rz(), new object[] { currentActivity }))
                                {
                                    this.plugin.Call(Messages2.SA(), new object[0]);
                                }
                                else
                                {
                                    // Clearing the field here turns every later send into a no-op.
                                    this.plugin = null;
                                }
                            }
                        }
                    }
                }
            }
        }

        public void SendEvent(string productId, int amount = 0, string reservedLong = "0")
        {
            if (this.plugin != null)
            {
                this.plugin.Call(Messages2.Sa(), new object[] { productId, amount, reservedLong });
            }
        }

        /// <summary>
        /// Passes the same three arguments as SendEvent, but to a differently named Java method.
        /// </summary>
        public void SendEventDetailed(string productId, int amount = 0, string reservedLong = "0")
        {
            if (this.plugin != null)
            {
                this.plugin.Call(Messages2.SB(), new object[] { productId, amount, reservedLong });
            }
        }
    }
}
