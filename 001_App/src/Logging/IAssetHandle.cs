namespace Logging
{
    using App.Threading;

    /// <summary>
    /// Load of one asset, shared by the jobs that need it. GetSucceeded is null while loading,
    /// then true or false.
    /// </summary>
    public interface IAssetHandle
    {
        bool Start(IStreamReader job);

        void Update(IStreamReader job);

        bool Cancel(IStreamReader job);

        /// <summary>
        /// Frees the loaded asset once no job waits for it. False while one still does.
        /// </summary>
        bool Release();

        float GetProgress();

        string GetName();

        bool? GetSucceeded();

        int b();

        void A(bool? value);
    }
}
