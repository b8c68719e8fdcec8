/*
 * Builds a Host whose ObserverRegistry uses the given scheduler, and registers a HubLogSink on it
 * as the Log appender.
 */
using App.Threading;
using Logging;
using Nodes;
using Sessions;
using TutorialSteps;

namespace App.Scenes
{
    public static partial class ResourceLoader
    {
        public static Host CreateLogger(CallbackScheduler scheduler)
        {
            Host logger = new Host(null, new ObserverRegistry(scheduler), null);
            Log.RegisterAppenders(new IAppender[] { new HubLogSink(logger) });
            return logger;
        }
    }
}
