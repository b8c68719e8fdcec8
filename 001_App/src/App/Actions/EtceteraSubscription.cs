/*
 * Borrows an EtceteraManager from the shared component pool and returns it on Dispose.
 * HandleEvent, also reached through A, passes OnEventFinished to manager.D and logs a notice
 * naming this subscription; OnEventFinished later passes itself to manager.d.
 */
namespace App.Actions
{
    using System;
    using Hud;
    using UnityEngine;

    public sealed class EtceteraSubscription : NativeListenerBase, IDisposable
    {
        private readonly string name;
        private readonly int points;
        private readonly EtceteraManager manager;

        public EtceteraSubscription(String o, Int32 p)
        {
            name = o;
            points = p;
            manager = App.Threading.SharedComponentPool.GetInstance().GetComponent<EtceteraManager>();
        }

        public void Dispose()
        {
            try
            {
                // A NullReferenceException here is swallowed so the release below still runs.
                manager.d(OnEventFinished);
            }
            catch (NullReferenceException)
            {
            }
            App.Threading.SharedComponentPool.GetInstance().ReleaseComponent(manager);
        }

        public void HandleEvent(String message, String gameName)
        {
            manager.D(OnEventFinished);
            Log.Notice("sent achievement for: " + name);
        }

        public override void A(String title, String message)
        {
            HandleEvent(title, message);
        }

        private void OnEventFinished()
        {
            manager.d(OnEventFinished);
        }
    }
}
