namespace Logging
{
    /// <summary>
    /// A service as the service registry (NotificationContext) keeps it: registered under its
    /// name, handed the observer registry, started when registered and stopped when removed.
    /// App.Threading.ServiceLocator&lt;T&gt; implements it.
    /// </summary>
    public interface IHandlerSink
    {
        string GetServiceName();

        void SetEntityContext(App.Threading.IEntityContext context);

        void Start();

        void Stop();
    }
}
