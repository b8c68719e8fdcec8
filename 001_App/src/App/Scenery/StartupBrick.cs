/*
 * Loader brick that records the loader and its Hub on Init and reports itself loaded only for
 * GameLoaderBrick.LoaderKey.
 */
namespace App.Scenery
{
    using Logging;
    using Life.Unity.Application;

    internal sealed class StartupBrick : UnityLoaderBrickBase
    {
        internal static bool initialized;
        internal static Host SharedState;
        internal UnityLoader Loader;

        public override void OnActiveUpdate(float deltaTime)
        {
        }

        public override void Init(UnityLoader loader)
        {
            // Static, so the Hub from the most recent Init of any instance is the one kept.
            SharedState = loader.Hub;
            this.Loader = loader;
        }

        public override bool OnLoaded(string key)
        {
            return (key == GameLoaderBrick.LoaderKey);
        }

        public override void OnLoad()
        {
        }
    }
}
