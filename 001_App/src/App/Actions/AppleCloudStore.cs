/*
 * Implements the account service with no live connection. IsConnected is always false, GetToken is
 * always empty, and SetActive just reports that false state back at once. The only state kept is
 * the player identifier from SetToken, which GetKey reads back; the on/off toggle comes from
 * settings. Merge and Store answer straight away through the Changed and Failed events, echoing
 * the caller's state object.
 */
namespace App.Actions
{
    using System;
    using Life.Model;

    public class AppleCloudStore : global::Core.IAccountService
    {
        private readonly Configuration.SettingsManager settings;
        private System.EventHandler changedHandler;
        private System.EventHandler failedHandler;
        private String playerIdentifier;

        public AppleCloudStore(Configuration.SettingsManager applicationContext)
        {
            settings = applicationContext;
        }

        public void SetActive(bool p, Action<bool> changeReceiver)
        {
            changeReceiver(IsConnected());
        }

        public void Sync()
        {
        }

        public bool IsSwitchedOn()
        {
            // The cast unboxes the stored object, so a missing (null) or non-bool setting throws
            // instead of reading as false.
            return (bool)settings.GetValue(Setting.AppleCloudToggle);
        }

        public String GetKey()
        {
            return this.playerIdentifier;
        }

        public void SetToken(String playerPlatformIdentifier)
        {
            this.playerIdentifier = playerPlatformIdentifier;
        }

        public String GetToken()
        {
            return string.Empty;
        }

        public bool IsConnected()
        {
            return false;
        }

        /// <summary>
        /// Raises Changed, only if someone subscribed, with IsConnected false and p_2 returned as
        /// State.
        /// </summary>
        public void Merge(String p, Byte[] data, Object p_2, Func<Byte[], Byte[], Byte[]> function)
        {
            p = this.MapKey(p);
            bool flag = false;
            if (this.changedHandler != null)
            {
                this.changedHandler(this, new global::Core.StatusChangedEventArgs
                {
                    IsConnected = flag,
                    State = p_2
                });
            }
        }

        /// <summary>
        /// Raises Failed with a null Buffer, so Success is always false; Result echoes p_2.
        /// </summary>
        public void Store(String p, Object p_2)
        {
            Byte[] p_3 = null;
            if (this.failedHandler != null)
            {
                this.failedHandler(this, new global::Core.DataReceivedEventArgs
                {
                    Success = !(null == p_3),
                    Result = p_2,
                    Buffer = p_3
                });
            }
        }

        public bool Delete(String p)
        {
            p = this.MapKey(p);
            return false;
        }

        public event EventHandler Changed
        {
            add { this.changedHandler += value; }
            remove { this.changedHandler -= value; }
        }

        public event EventHandler Failed
        {
            add { this.failedHandler += value; }
            remove { this.failedHandler -= value; }
        }

        /// <summary>
        /// Swaps the key returned by Text2.Messages2.qW for the one from vT; every other key is
        /// returned unchanged.
        /// </summary>
        private String MapKey(String p)
        {
            if (Text2.Messages2.qW() == p)
            {
                return Text2.Messages2.vT();
            }
            return p;
        }
    }
}
