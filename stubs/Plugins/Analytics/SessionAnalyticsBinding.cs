// Stands in for the session-analytics plugin that the project's SessionAnalytics wraps
// (configured as config.Plugins.SessionAnalytics; the code does not name the plugin itself).
// There is no service here: it records nothing.
using System.Collections.Generic;

public static class SessionAnalyticsBinding
{
    public static void StartSession(string apiKey, string appId, string channel, long sessionTimeout)
    {
    }

    public static void EndSession()
    {
    }

    public static void LogEvent(string eventName, Dictionary<string, string> parameters)
    {
    }

    public static void LogError(string errorId, string message, string errorClass)
    {
    }
}
