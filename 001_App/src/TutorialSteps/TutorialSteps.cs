/*
 * Defines four log appenders, each pairing a ShouldLog level threshold with a Write action. Two of
 * them pass a request to a host when a matching entry is written, one forwards the formatted entry
 * to the application context's native log, and one calls registered callbacks.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Behaviors;
using Game2;
using Logging;
using Messages;

namespace TutorialSteps
{
	public class HubLogSink : IAppender
	{
		private readonly Host _mainMvcs;
		public HubLogSink(Host template)
		{
			this._mainMvcs = template;
		}
		#region [Public] 메소드.

		public void Write(LogEvent entry)
		{
			// Each entry written sends a new LevelStartedSignal; the entry's content is not used.
			this._mainMvcs.A().A(new LevelStartedSignal());
		}

		#endregion

		#region [Override] 메소드.

		public String GetTypeName()
		{
			return base.GetType().ToString();
		}

		public Boolean ShouldLog(LogLevel verbosity)
		{
			// Only Fatal and higher levels reach Write.
			return verbosity >= LogLevel.Fatal;
		}
		#endregion
	}
	/// <summary>
	/// [public] Writes the log entry to the native output.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public sealed class NativeLogSink : IAppender
	{
		private readonly Life.Model.IApplicationContext applicationContext;
		public NativeLogSink(Life.Model.IApplicationContext applicationContext)
		{
			if (applicationContext == null)
				throw new ArgumentNullException("applicationContext");

			this.applicationContext = applicationContext;
		}

		public void Write(LogEvent entry)
		{
			// Context names joined with spaces; when there are any, they are placed directly
			// before the entry text with no separator.
			var tipString = CollectionExtensions.Join(entry.ContextNames(), " ");
			var entryString = string.Empty != tipString
				? tipString + "" + entry
				: entry.ToString()
			;
			this.applicationContext.DoNativeLog(entryString, entry.Level(), entry.Timestamp());
		}
		#region [Public] 메소드.

		public String GetTypeName()
		{
			return this.GetType().ToString();
		}

		public Boolean ShouldLog(LogLevel level)
		{
			// Accepts every level.
			return true;
		}

		#endregion
	}
	public sealed class CallbackLogSink : IAppender
	{
		private Action<string, string, DateTime> handler;

		public void AddCallback(Action<string, string, DateTime> handler)
		{
			// Combining with null leaves the delegate unchanged, so the constructor's default null
			// callback adds nothing.
			this.handler += handler;
		}

		public void RemoveCallback(Action<string, string, DateTime> handler)
		{
			this.handler -= handler;
		}

		public CallbackLogSink(Action<string, string, DateTime> callback = null)
		{
			AddCallback(callback);
		}

		public void Write(LogEvent entry)
		{
			if (handler != null) {
				// The first context name, or null when the entry has none.
				var entryString = entry.ContextNames().FirstOrDefault();
				var entryDetail = entry.ToString();
				handler(entryString, entryDetail, entry.Timestamp());
			}
		}

		public bool ShouldLog(LogLevel level)
		{
			// Only Error and higher levels reach Write.
			return level >= LogLevel.Error;
		}
		#region override 메소드.

		/// <summary>
		/// [public] Returns this type name.
		/// </summary>
		public String GetTypeName()
		{
			return GetType().ToString();
		}
		#endregion
	}
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public sealed class AlertLogSink : IAppender
	{
		protected readonly Host Hub;
		public AlertLogSink(Host hub)
		{
			this.Hub = hub;
		}

		public void Write(LogEvent entry)
		{
			// Each entry written sends a new StopRequest to the hub.
			this.Hub.A().A(new StopRequest());
		}
		#region [Public] 메소드.

		public Boolean ShouldLog(LogLevel verbosity)
		{
			// Only Severe and higher levels reach Write.
			return verbosity >= LogLevel.Severe;
		}

		public String GetTypeName()
		{
			return this.GetType().ToString();
		}

		#endregion
	}
}
