/*
 * Extends IValueSink's text and number writes with an IsOpen flag, an Accept check and Deliver.
 */
namespace App.Scenery
{
    public interface IMessageSink : Configuration.IValueSink
    {
        bool IsOpen { get; }
        bool Accept(string dbuid);
        void Deliver(string databaseUID, string rootWebPath, long asOfTimestamp, string schema, string version);
    }
}
