namespace App.Threading
{
    /// <summary>
    /// A message sent to the command handlers registered for its key (Logging.Command), not to
    /// observers.
    /// </summary>
    public interface IRequest : IMessage
    {
    }
}
