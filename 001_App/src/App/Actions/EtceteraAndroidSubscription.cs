/*
 * Borrows an EtceteraAndroidManager from the shared component pool for the object's lifetime and
 * returns it on Dispose. HandleResult, also reached through A, passes OnResultFinished to
 * manager.K and hands the stored points to the Android plugin's ConfigureSession. When
 * OnResultFinished runs, it passes itself to manager.k.
 */
namespace App.Actions
{
    using System;
    using Hud;

    public sealed class EtceteraAndroidSubscription : NativeListenerBase, IDisposable
    {
        private readonly int points;
        private EtceteraAndroidManager manager;

        public EtceteraAndroidSubscription(Int32 pointsToGive)
        {
            points = pointsToGive;
            manager = App.Threading.SharedComponentPool.GetInstance().GetComponent<EtceteraAndroidManager>();
        }

        public void Dispose()
        {
            try
            {
                // Any NullReferenceException from k is swallowed so the manager is still released
                // to the pool.
                manager.k(OnResultFinished);
            }
            catch (NullReferenceException)
            {
            }
            App.Threading.SharedComponentPool.GetInstance().ReleaseComponent(manager);
        }

        public void HandleResult(String message, String gameName)
        {
            manager.K(OnResultFinished);
            FacebookIntegration.AndroidPlugin.ConfigureSession(0, 0, points, message, gameName, false);
        }

        public override void A(String title, String message)
        {
            // title arrives as HandleResult's message and message as gameName.
            HandleResult(title, message);
        }

        private void OnResultFinished()
        {
            manager.k(OnResultFinished);
        }
    }
}
