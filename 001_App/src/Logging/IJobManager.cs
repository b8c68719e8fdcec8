namespace Logging
{
    using System.Collections.Generic;
    using App.Threading;

    /// <summary>
    /// Owner of load jobs; a job reports to it when all its handles are done or it was cancelled.
    /// </summary>
    public interface IJobManager
    {
        void NotifyCompleted(IStreamReader job, List<IAssetHandle> handles, bool succeeded);
    }
}
