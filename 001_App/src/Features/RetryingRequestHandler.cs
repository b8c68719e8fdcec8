/*
 * Mediates a request flow through five message kinds. RequestStarted stores a MigrationState and
 * shows the host widget only in state MZ. ItemsDetached opens a localized popup whose event sets a
 * dismissed flag. LoadFailed rethrows failures of Error severity. RequestQueued for state ma
 * forwards its context to an optional callback. Refreshed starts a retry timer that sends
 * CommitRequest with a doubling interval. GetSettings must run for the host widget to exist; until
 * then, state is only stored and OnHostReady applies it later. After dismissal, every message is
 * ignored.
 */
using System;
using AnimationData;
using App.Actions;
using App.Threading;
using Archive;
using Configuration;
using Core;
using Game2;
using Hud;
using Messages;
using Nodes;
using Sessions;

namespace Features
{
	public sealed class RetryingRequestHandler : ViewMediator<RetryingRequestHandler>
	{
		private readonly string viewPath;
		private readonly CallbackScheduler scheduler;
		private readonly Action<SettingRecord> onSettingQueued;
		private WidgetWindowHost host;
		private MigrationState state;
		/// <summary>
		/// Set only by OnDismissed; from then on HandleMessage returns without acting on any
		/// message.
		/// </summary>
		private bool dismissed;
		/// <summary>
		/// Deadline in TimeSpan ticks, on the same scale as the value returned by
		/// Context().GetTotalBytes(), which it is added to and compared with.
		/// </summary>
		private long nextRetryTicks;
		/// <summary>
		/// Reset to 30 seconds by StartRetryTimer and doubled after each commit, giving 30, 60, 120
		/// seconds and so on.
		/// </summary>
		private double retryInterval;
		private readonly double initialRetryInterval = 30.0;

		public RetryingRequestHandler(string viewPath, CallbackScheduler scheduler, Action<SettingRecord> onSettingQueued)
		{
			this.viewPath = viewPath;
			this.scheduler = scheduler;
			this.onSettingQueued = onSettingQueued;
		}

		public override void Activate()
		{
			((Context<RetryingRequestHandler>)this).B().Attach(this, new string[]
			{
				EventKey<RequestStarted>.BCc,
				EventKey<ItemsDetached>.BCc,
				EventKey<LoadFailed>.BCc,
				EventKey<RequestQueued>.BCc,
				EventKey<Refreshed>.BCc
			});
		}

		public override void HandleMessage(IMessage message)
		{
			// Once the popup has been dismissed, retries, state changes and rethrows all stop.
			bool isDismissed = this.dismissed;
			if (!isDismissed)
			{
				bool isStarted = ((App.Threading.IMessage)message).GetKey() == EventKey<RequestStarted>.BCc;
				if (isStarted)
				{
					RequestStarted started = message as RequestStarted;
					// The state is stored even if the host is not yet built, so OnHostReady can
					// reapply it.
					this.ApplyState(started.Request);
				}
				else
				{
					bool isDetached = ((App.Threading.IMessage)message).GetKey() == EventKey<ItemsDetached>.BCc;
					if (isDetached)
					{
						this.ShowDetachedPopup();
					}
					else
					{
						bool isFailed = ((App.Threading.IMessage)message).GetKey() == EventKey<LoadFailed>.BCc;
						if (isFailed)
						{
							LoadFailed failed = message as LoadFailed;
							// Failures of any other severity are dropped here without further
							// action.
							bool isError = failed.Request.GetSeverity() == OperationResult.SeverityLevel.Error;
							if (isError)
							{
								throw failed.Failure;
							}
						}
						else
						{
							bool isQueued = ((App.Threading.IMessage)message).GetKey() == EventKey<RequestQueued>.BCc;
							if (isQueued)
							{
								// With no callback supplied, RequestQueued messages are ignored.
								bool hasCallback = this.onSettingQueued != null;
								if (hasCallback)
								{
									RequestQueued queued = message as RequestQueued;
									// Only requests equal to MigrationState.ma forward their
									// SettingRecord context.
									bool matches = MigrationState.ma == queued.Request;
									if (matches)
									{
										this.onSettingQueued(queued.Context);
									}
								}
							}
							else
							{
								bool isRefreshed = ((App.Threading.IMessage)message).GetKey() == EventKey<Refreshed>.BCc;
								if (isRefreshed)
								{
									// Each Refreshed message restarts the interval at 30 seconds
									// and schedules OnTick again.
									this.StartRetryTimer();
								}
							}
						}
					}
				}
			}
		}

		public override void GetSettings()
		{
			// The host is created with default settings, and OnHostReady is registered before
			// View() shows it.
			this.host = new WidgetWindowHost(base.GetName(), this.viewPath, default(WidgetWindowHost.WidgetSettings));
			this.host.AddTriggerHandler(new Action<WidgetBase>(this.OnHostReady));
			this.host.View();
		}

		public override void GetContext()
		{
			base.GetContext();
		}

		private void ApplyState(MigrationState newState)
		{
			this.state = newState;
			// The host is active only for state MZ; every other state deactivates it.
			this.SetHostActive(MigrationState.MZ == newState);
		}

		private void ShowDetachedPopup()
		{
			WidgetWindowHost.WidgetSettings settings = default(WidgetWindowHost.WidgetSettings);
			// The bag carries three localized strings under separate keys. The popup also gets one
			// sprite target and OnDismissed as its event callback, and is then dispatched as a
			// SceneRequest.
			PropertyBag bag = new PropertyBag(new PropertyBag[0]);
			bag.Put(Text2.Messages2.ht(), ((TrackerBase)base.GetName()).Cache().Localize(Text2.Messages2.hU()));
			bag.Put(Text2.Messages2.hu(), ((TrackerBase)base.GetName()).Cache().Localize(Text2.Messages2.hV()));
			bag.Put(Text2.Messages2.hv(), ((TrackerBase)base.GetName()).Cache().Localize(Text2.Messages2.fm()));
			settings.InitialData = bag;
			settings.SpriteSettings = new WidgetWindowHost.SpriteTarget[]
			{
				new WidgetWindowHost.SpriteTarget
				{
					SpriteName = Text2.Messages2.hW()
				}
			};
			settings.OnEvent = new Action<object, PayloadEventArgs>(this.OnDismissed);
			((Logging.Dispatcher)((Context<RetryingRequestHandler>)this).B()).A(new SceneRequest(new WidgetWindowHost(base.GetName(), Text2.Messages2.hw(), settings), null, null));
		}

		private void SetHostActive(bool active)
		{
			// Before GetSettings runs there is no host, so the call does nothing and the stored
			// state is applied later.
			bool hasHost = this.host != null;
			if (hasHost)
			{
				((WidgetBase)this.host).SetActive2(active);
			}
		}

		private void StartRetryTimer()
		{
			this.retryInterval = this.initialRetryInterval;
			// Example: if the clock value is T, the first deadline is T plus 30 seconds in ticks.
			// OnTick may run earlier but does nothing until the deadline passes.
			this.nextRetryTicks = ((TrackerBase)base.GetName()).Context().GetTotalBytes() + TimeSpan.FromSeconds(this.retryInterval).Ticks;
			this.scheduler.Schedule(new CallbackScheduler.TickHandler(this.OnTick), 1f, (float)this.initialRetryInterval, 0);
		}

		private void StopRetryTimer()
		{
			// A new delegate to the same method on the same instance compares equal, so this
			// removes the handler registered by StartRetryTimer.
			this.scheduler.Unschedule(new CallbackScheduler.TickHandler(this.OnTick));
		}

		private void OnTick(float elapsed)
		{
			// A tick exactly at the deadline counts as due. Each due tick sets the next deadline
			// from the current clock with the doubled interval, so 30 seconds becomes 60, then
			// 120.
			bool notDue = this.nextRetryTicks > ((TrackerBase)base.GetName()).Context().GetTotalBytes();
			if (!notDue)
			{
				this.retryInterval *= 2.0;
				this.nextRetryTicks = ((TrackerBase)base.GetName()).Context().GetTotalBytes() + TimeSpan.FromSeconds(this.retryInterval).Ticks;
				((Context<RetryingRequestHandler>)this).b().A(new CommitRequest());
			}
		}

		private void OnHostReady(WidgetBase widget)
		{
			// Reapplies whatever state arrived before the host was ready, then notifies listeners.
			this.ApplyState(this.state);
			this.NotifyListeners();
		}

		private void OnDismissed(object sender, PayloadEventArgs args)
		{
			// Forces the host active whatever the stored state is, and sends LevelStartedSignal.
			this.dismissed = true;
			this.SetHostActive(true);
			((Context<RetryingRequestHandler>)this).b().A(new LevelStartedSignal());
		}
	}
}
