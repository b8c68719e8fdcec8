namespace Features
{
    /// <summary>
    /// A feature built per session by FeatureHub: kept only while IsPending holds, resumed on
    /// every refresh, handed the other messages, and disposed with the hub.
    /// </summary>
    public interface IFeature : System.IDisposable
    {
        event System.Action<IFeature> Finished;

        void Resume();
        bool IsPending();
        void OnMessage(global::App.Threading.IMessage message);
    }
}
