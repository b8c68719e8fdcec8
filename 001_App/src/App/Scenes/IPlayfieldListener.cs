namespace App.Scenes
{
    /// <summary>
    /// A controller built for a session, which reports itself to the session through
    /// ISession.Attach once it is ready.
    /// </summary>
    public interface IPlayfieldListener
    {
    }
}
