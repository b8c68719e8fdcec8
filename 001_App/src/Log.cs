using System;
using System.Globalization;
using Logging;

/// <summary>
/// Logging facade. Each entry becomes a LogEvent and goes to every registered appender whose
/// ShouldLog accepts its level; with no appender registered, entries are dropped.
/// </summary>
public static class Log
{
    private static readonly object sync = new object();

    /// <summary>
    /// Replaced, never changed in place, so entries are written without holding the lock.
    /// </summary>
    private static IAppender[] appenders = new IAppender[0];

    /// <summary>
    /// Adds the appenders after the ones already registered.
    /// </summary>
    public static void RegisterAppenders(IAppender[] added)
    {
        lock (Log.sync)
        {
            IAppender[] all = new IAppender[Log.appenders.Length + added.Length];
            Log.appenders.CopyTo(all, 0);
            added.CopyTo(all, Log.appenders.Length);
            Log.appenders = all;
        }
    }

    public static void Info(string format, params object[] args)
    {
        Log.Write(LogLevel.Info, null, format, args);
    }

    /// <summary>
    /// Notices are written at Info level.
    /// </summary>
    public static void Notice(string format, params object[] args)
    {
        Log.Write(LogLevel.Info, null, format, args);
    }

    public static void Notice(string tag, string format, params object[] args)
    {
        Log.Write(LogLevel.Info, tag, format, args);
    }

    /// <summary>
    /// message is a format for args, or any object (an exception, say) whose text is logged.
    /// </summary>
    public static void Error(string tag, object message, params object[] args)
    {
        Log.Write(LogLevel.Error, tag, message, args);
    }

    public static void Severe(string tag, object message, params object[] args)
    {
        Log.Write(LogLevel.Severe, tag, message, args);
    }

    public static void Fatal(string tag, object message, params object[] args)
    {
        Log.Write(LogLevel.Fatal, tag, message, args);
    }

    /// <summary>
    /// The message is formatted only when some appender takes the level.
    /// </summary>
    private static void Write(LogLevel level, string tag, object message, object[] args)
    {
        IAppender[] current = Log.appenders;
        LogEvent entry = null;
        foreach (IAppender appender in current)
        {
            if (!appender.ShouldLog(level))
            {
                continue;
            }
            if (entry == null)
            {
                string text = message == null ? string.Empty : message.ToString();
                if (args != null && args.Length != 0)
                {
                    text = string.Format(CultureInfo.InvariantCulture, text, args);
                }
                entry = new LogEvent(level, DateTime.Now, tag == null ? new string[0] : new string[] { tag }, text);
            }
            appender.Write(entry);
        }
    }
}
