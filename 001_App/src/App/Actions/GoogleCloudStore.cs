/*
 * Implements the account service on top of a connection client from
 * Networking.NativeStoreFactory.A, with the toggle and identifier kept in settings. Connect,
 * disconnect, open-state and host queries go straight to the client. Merge publishes data to slot
 * 0 and Store subscribes to slot 0, each with a CloudCallback that later turns client results into
 * Failed events and account changes into Changed events. A busy flag lets only one Merge publish
 * be pending: it is set before Publish and cleared when the callback receives data.
 */
namespace App.Actions
{
    using System;
    using Life.Model;

    public class GoogleCloudStore : global::Core.IAccountService
    {
        private readonly Networking.IConnectionClient client;
        private readonly Configuration.SettingsManager settings;
        /// <summary>
        /// Read and written by both Merge and CloudCallback; while true, Merge returns without
        /// publishing and without raising any event.
        /// </summary>
        private volatile bool busy;
        private System.EventHandler changedHandler;
        private System.EventHandler failedHandler;

        public GoogleCloudStore(Configuration.SettingsManager o)
        {
            client = Networking.NativeStoreFactory.A();
            settings = o;
        }

        public void SetActive(bool p, Action<bool> changeReceiver)
        {
            client.Connect(changeReceiver, p);
        }

        public void Sync()
        {
            client.Disconnect();
        }

        public bool IsConnected()
        {
            return client.IsOpen();
        }

        public bool IsSwitchedOn()
        {
            return (bool)settings.GetValue(Setting.GoogleCloudToggle);
        }

        public string GetToken()
        {
            return client.GetHost();
        }

        /// <summary>
        /// The as cast yields null when no identifier is stored or the stored value is not a
        /// string.
        /// </summary>
        public String GetKey()
        {
            return settings.GetValue(Setting.GoogleCloudIdentifier) as String;
        }

        /// <summary>
        /// Sets the toggle before storing the identifier. After this call, IsSwitchedOn reports
        /// true.
        /// </summary>
        public void SetToken(String playerPlatformIdentifier)
        {
            settings.SetValue(Setting.GoogleCloudToggle, true);
            settings.SetValue(Setting.GoogleCloudIdentifier, playerPlatformIdentifier);
        }

        public void Merge(String p, Byte[] data, Object p_2, Func<Byte[], Byte[], Byte[]> function)
        {
            int p_3 = 0;
            if (!this.busy)
            {
                this.busy = true;
                // busy is set before Publish so that a callback fired synchronously inside Publish
                // clears it afterwards rather than being overwritten.
                this.client.Publish(p_3, data, new CloudCallback(p_3, this, p_2, function));
            }
        }

        /// <summary>
        /// Does not check or set busy, but its callback's OnDataReceived still clears it; with no
        /// resolver, Transform keeps phoneData.
        /// </summary>
        public void Store(String p, Object p_2)
        {
            int slot = 0;
            var obj = new CloudCallback(slot, this, p_2, null);
            this.client.Subscribe(slot, obj);
        }

        public bool Delete(String p)
        {
            return true;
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
        /// Carries the slot, the caller's state and an optional merge function back to the owning
        /// store, and raises the store's events through its private handler fields.
        /// </summary>
        private sealed class CloudCallback : Hud.INativeCallback
        {
            private readonly GoogleCloudStore owner;
            private readonly int slot;
            private readonly object state;
            private readonly Func<byte[], byte[], byte[]> resolver;

            public CloudCallback(int A_0, GoogleCloudStore store, object pAge, Func<byte[], byte[], byte[]> func)
            {
                this.state = pAge;
                this.slot = A_0;
                this.owner = store;
                this.resolver = func;
            }

            public void OnDataReceived(bool success, int file_idx, byte[] data)
            {
                try
                {
                    var obj = new global::Core.DataReceivedEventArgs
                    {
                        // Success needs both the client's flag and a non-null buffer; for example,
                        // success true with data null reports false.
                        Success = success && !(null == data),
                        Result = this.state,
                        Buffer = data
                    };
                    // With no Failed subscriber nothing is raised, yet the finally block still
                    // clears busy.
                    if (this.owner.failedHandler == null)
                    {
                        return;
                    }

                    // Every result, whatever its slot or success, goes out as one Failed event
                    // carrying obj.
                    if (file_idx == this.slot && success != false)
                    {
                        this.owner.failedHandler(this.owner, obj);
                    }
                    else
                    {
                        this.owner.failedHandler(this.owner, obj);
                    }
                }
                finally
                {
                    this.owner.busy = false;
                }
            }

            /// <summary>
            /// With a resolver the result is resolver(rtbData, phoneData); without one, phoneData
            /// is kept as is.
            /// </summary>
            public byte[] Transform(int file_idx, byte[] rtbData, byte[] phoneData)
            {
                byte[] result;
                if (null != this.resolver)
                {
                    result = this.resolver(rtbData, phoneData);
                }
                else
                {
                    result = phoneData;
                }

                return result;
            }

            /// <summary>
            /// Raises Changed once with IsConnected equal to success and State set to the caller's
            /// state, whatever the slot; nothing happens with no subscriber.
            /// </summary>
            public void OnAccountChanged(bool success, int file_index)
            {
                if (this.owner.changedHandler == null)
                {
                    return;
                }

                var obj = new global::Core.StatusChangedEventArgs
                {
                    IsConnected = success,
                    State = this.state
                };
                if (file_index == this.slot)
                {
                    if (success)
                    {
                        this.owner.changedHandler(this.owner, obj);
                        return;
                    }
                }

                this.owner.changedHandler(this.owner, obj);
            }
        }
    }
}
