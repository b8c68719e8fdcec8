/*
 * Runs a migration window. A read or show event opens the window and records whether the state
 * should be read when migration completes. Successful queued-request notices push the new
 * migration state into the window. A Completed notice in read mode then sends a read request, and
 * its callback stores the returned code and shows it. Window buttons abort, share the code or
 * close the window; Back is ignored while migration is running.
 */
namespace Features
{
	using Core;
	using Configuration;
	using Archive;
	using Game2;
	using Hud;
	using Logging;
	using App.Threading;
	using App.Actions;
	using Messages;
	using AnimationData;
	using Nodes;
	using System;

	public sealed class SessionHandler : ViewMediator<SessionHandler>
	{
		#region 私有成员

		readonly string viewName;
		/// <summary>
		/// True when the read event opened the window; only then does a Completed state trigger
		/// ReadState.
		/// </summary>
		bool readOnOpen;
		bool pending;
		WidgetWindowHost window;
		string code;
		/// <summary>
		/// Last state pushed to the window; CloseWindow resets it to Idle, which lets Back close
		/// the window again.
		/// </summary>
		MigrationState state;

		#endregion

		#region 构造

		public SessionHandler(string o)
		{
			viewName = o;
		}

		#endregion

		#region 重写

		public override void Activate()
		{
			((Context<SessionHandler>)this).GetContext().Attach(this, new[] { EventKey<EventPayload>.Key, EventKey<RequestQueued>.Key });
		}

		public override void HandleMessage(IMessage o)
		{
			if (EventKey<EventPayload>.Key == ((IMessage)o).GetKey())
			{
				var _o = (EventPayload)o;
				if (String.Compare(Text2.Messages2.ReadEventName(), _o.Name) == 0)
				{
					readOnOpen = true;
					OpenWindow();
				}
				else if (String.Compare(Text2.Messages2.ShowEventName(), _o.Name) == 0)
				{
					readOnOpen = false;
					OpenWindow();
				}
			}
			else if (EventKey<RequestQueued>.Key == ((IMessage)o).GetKey() && null != window)
			{
				var _o = (RequestQueued)o;
				if (SendStatus.Succeeded == _o.Options)
				{
					// Example: after a read event, a Succeeded notice that carries Completed
					// updates the window, then clears the code and asks for the state again.
					UpdateState(_o.Request);
					if (MigrationState.Completed == _o.Request && readOnOpen)
					{
						ReadState();
					}
				}
			}
		}

		#endregion

		#region 方法

		void OnWindowEvent(object o, PayloadEventArgs p)
		{
			if (String.Compare(Text2.Messages2.AbortLabel(), p.GetLabel()) == 0)
			{
				Abort();
			}
			else if (String.Compare(Text2.Messages2.ShareLabel(), p.GetLabel()) == 0)
			{
				ShareCode();
			}
			else if (ButtonAction.Close == p.GetSource())
			{
				CloseWindow();
			}
			else if (ButtonAction.Back == p.GetSource() && MigrationState.Running != state)
			{
				CloseWindow();
			}
		}

		/// <summary>
		/// 打开窗口
		/// </summary>
		void OpenWindow()
		{
			// A second open event keeps the existing window, although readOnOpen has already
			// switched to the latest event.
			if (null == window)
			{
				window = new WidgetWindowHost(GetName(), viewName, new WidgetWindowHost.WidgetSettings { OnEvent = OnWindowEvent });
				window.View();
			}
		}

		/// <summary>
		/// 关闭窗口
		/// </summary>
		void CloseWindow()
		{
			// The state is reset even when no window exists.
			state = MigrationState.Idle;
			if (null != window)
			{
				window.Dispose();
				window = null;
			}
		}

		/// <summary>
		/// 中止
		/// </summary>
		void Abort()
		{
			((Context<SessionHandler>)this).GetTransform().Send(new AbortRequest());
		}

		/// <summary>
		/// 分享
		/// </summary>
		void ShareCode()
		{
			var _settings = new PropertyBag();
			// Shares whatever the last read returned, which is null between ReadState and its
			// callback.
			_settings.Put(Text2.Messages2.CodeKey(), code);
			new ShareSender().Share(Text2.Messages2.ShareChannel(), ((TrackerBase)GetName()).Cache().LocalizeWithSettings(Text2.Messages2.ShareTitleKey(), _settings),
				((TrackerBase)GetName()).Cache().LocalizeWithSettings(Text2.Messages2.ShareBodyKey(), _settings),
				false);
		}

		private void UpdateState(MigrationState o)
		{
			state = o;
			window.QueueDataSet(new Life.Unity.Model.ViewCustomDataSet { { Text2.Messages2.StateKey(), o } });
		}

		private void ReadState()
		{
			code = null;
			((Context<SessionHandler>)this).GetTransform().Send(new ReadStateMessage { Callback = OnStateRead });
		}

		private void OnStateRead(EventKind o, string p)
		{
			// Keeps the code for ShareCode and sends both the read result and the code to the
			// window in one data set.
			code = p;
			window.QueueDataSet(new Life.Unity.Model.ViewCustomDataSet { { Text2.Messages2.ReadStatusKey(), o },
				{ Text2.Messages2.CodeKey(), p }});
		}

		#endregion
	}
}
