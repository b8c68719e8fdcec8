namespace Messages
{
    /// <summary>
    /// A command waiting in Sessions.CommandQueue for the player service named by its key.
    /// </summary>
    internal interface DZ
    {
        string GetKey();

        /// <summary>
        /// Whether the queue waits for the service's completion callback instead of calling Run.
        /// </summary>
        bool ShouldProcess(Configuration.IPlayerController service);

        void Run(Sessions.CommandQueue queue, Configuration.IPlayerController service);

        void Complete(Sessions.CommandQueue queue);
    }
}
