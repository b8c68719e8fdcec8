/*
 * Creates the Android application context and hands it out only as an IApplicationContext.
 */
namespace Hud
{
    using Life.Unity.Application;

    public static class ContextFactory
    {
        public static Life.Model.IApplicationContext CreateAndroidContext()
        {
            return new UnityAndroidContext();
        }
    }
}
