namespace Nodes
{
    using System.Collections.Generic;

    /// <summary>
    /// Session analytics through its plugin. Events and errors belong to the session that is
    /// open; a session is open from StartSession until EndSession.
    /// </summary>
    public sealed class SessionAnalytics
    {
        private readonly string apiKey;
        private readonly string appId;
        private readonly string channel;
        private bool sessionActive;

        public SessionAnalytics(string apiKey, string appId, string channel)
        {
            this.apiKey = apiKey;
            this.appId = appId;
            this.channel = channel;
        }

        public bool IsSessionActive
        {
            get
            {
                return this.sessionActive;
            }
        }

        /// <summary>
        /// Errors are reported only inside an open session.
        /// </summary>
        public bool ReportsErrors
        {
            get
            {
                return this.sessionActive;
            }
        }

        /// <summary>
        /// The session timeout goes to the plugin with the keys given at construction.
        /// </summary>
        public void StartSession(long sessionTimeout)
        {
            SessionAnalyticsBinding.StartSession(this.apiKey, this.appId, this.channel, sessionTimeout);
            this.sessionActive = true;
        }

        public void EndSession()
        {
            if (this.sessionActive)
            {
                SessionAnalyticsBinding.EndSession();
                this.sessionActive = false;
            }
        }

        public void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            SessionAnalyticsBinding.LogEvent(eventName, parameters);
        }

        public void LogError(string errorId, string message, string errorClass)
        {
            SessionAnalyticsBinding.LogError(errorId, message, errorClass);
        }
    }
}
