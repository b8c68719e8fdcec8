/*
 * Carries one request's state, session host, builder and handler Context through a rule tree.
 * RuleBuilderBase.Handle fills all four before execution, and the nodes read them through the
 * internal getters.
 */
using System;
using App.Core;
using App.Scenery;
using Core;
using Logging;

namespace Sessions
{
	/// <summary>
	/// Everything a sync rule needs while it is evaluated.
	/// </summary>
	public class RuleContext : ITimestamp
	{
		private SyncStatus state;
		private Host session;
		private IRequestHandler builder;
		private Context handler;

		internal SyncStatus GetState()
		{
			return state;
		}

		internal void SetState(SyncStatus value)
		{
			state = value;
		}

		internal Host GetSession()
		{
			return session;
		}

		internal void SetSession(Host value)
		{
			session = value;
		}

		internal IRequestHandler GetBuilder()
		{
			return builder;
		}

		internal void SetBuilder(IRequestHandler value)
		{
			builder = value;
		}

		internal Context GetHandler()
		{
			return handler;
		}

		internal void SetHandler(Context value)
		{
			handler = value;
		}

		public long GetTicks()
		{
			// Unlike CommandState, this timestamp is the current UTC time in 100-nanosecond ticks.
			return DateTime.UtcNow.Ticks;
		}

		internal bool HasHandler<T>() where T : Context
		{
			// A null handler returns false without calling TypeUtil, so the event filters fail
			// when no Context was passed.
			return GetHandler() != null && TypeUtil.Is<T>(GetHandler());
		}
	}
}
