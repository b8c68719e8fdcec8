/*
 * Runs a rewarded-view flow. TimedRewardController opens a window, creates an AnalyticsBridge and
 * a RewardLoader on it, and reacts to the bridge's events by updating a RewardProgress that is
 * loaded from and saved to PlayerPrefs. RewardLoader tracks one session's state and the last
 * progress mark reported through the bridge. The controller reads that state when a view
 * completes, to decide whether to count it. Each phase change reaches RewardWindowPresenter
 * through the progress Changed event, and once SessionViews reaches the minimum, the trade button
 * grants an item and starts a cooldown.
 */
using System;
using Algorithms;
using AnimationData;
using App.Actions;
using App.Threading;
using Behaviors;
using Commands;
using Configuration;
using Game2;
using Handlers;
using Hud;
using Life.Unity.Utility;
using Logging;
using Nodes;
using Sessions;
using Text2;
using UnityEngine;
using Views;

namespace App.Scenes
{
	public class RewardLoader : IDisposable
	{
		public enum LoaderState
		{
			Idle = 0,
			Ready = 1,
			Failed = 2,
			Completed = 3,
			Retrying = 4
		}

		private readonly AnalyticsBridge bridge;
		/// <summary>
		/// Set by Advance while the loader is Ready, so that a later Loaded event (handled by
		/// OnFailed) ends the session at once.
		/// </summary>
		private bool advancePending;
		private LoaderState state;
		private int progress;

		/// <summary>
		/// These four marker strings are compared with ErrorReceived payloads in OnProgress and map
		/// to 25, 50, 75 and 100.
		/// </summary>
		private readonly string quarterMark = Messages2.JB();
		private readonly string halfMark = Messages2.Jb();
		private readonly string threeQuarterMark = Messages2.JC();
		private readonly string fullMark = Messages2.Jc();

		public LoaderState GetState()
		{
			return state;
		}

		private void SetState(LoaderState o)
		{
			state = o;
		}

		public int GetProgress()
		{
			return progress;
		}

		private void SetProgress(int o)
		{
			progress = o;
		}

		/// <summary>
		/// Subscribes to three bridge events and then resets, which also pauses the bridge; Dispose
		/// must detach these same handlers before the bridge is discarded.
		/// </summary>
		public RewardLoader(AnalyticsBridge o)
		{
			bridge = o;
			bridge.Opened += OnFinished;
			bridge.ErrorReceived += OnProgress;
			bridge.Loaded += OnFailed;
			Reset();
		}

		public void Dispose()
		{
			bridge.Opened -= OnFinished;
			bridge.ErrorReceived -= OnProgress;
			bridge.Loaded -= OnFailed;
		}

		/// <summary>
		/// Called on construction, on window close and after each completed view; it returns the
		/// loader to Idle with progress 0.
		/// </summary>
		public void Reset()
		{
			SetState(LoaderState.Idle);
			SetProgress(0);
			advancePending = false;
			bridge.Pause();
		}

		/// <summary>
		/// Ignored unless the loader is Idle or Retrying, so repeated calls start at most one
		/// session before the next Reset.
		/// </summary>
		public void Claim()
		{
			if (LoaderState.Retrying == GetState() || LoaderState.Idle == GetState()) {
				SetState(LoaderState.Ready);
				bridge.StartSession();
			}
		}

		/// <summary>
		/// When Failed, it ends the session now. When Idle or Retrying, it moves to Ready and ends
		/// the session. When Ready, it only defers the ending to OnFailed. When Completed, it does
		/// nothing.
		/// </summary>
		public void Advance()
		{
			if (LoaderState.Failed == GetState()) {
				bridge.EndSession();
			} else {
				if (CanRetry()) {
					SetState(LoaderState.Ready);
					bridge.EndSession();
				} else {
					if (LoaderState.Ready == GetState()) {
						advancePending = true;
					}
				}
			}
		}

		public bool CanRetry()
		{
			return LoaderState.Idle == GetState() || LoaderState.Retrying == GetState();
		}

		private void OnFailed()
		{
			SetState(LoaderState.Failed);
			if (advancePending) {
				bridge.EndSession();
			}
		}

		private void OnFinished()
		{
			SetState(LoaderState.Completed);
			SetProgress(0);
		}

		/// <summary>
		/// An unrecognised string leaves progress unchanged; halfMark, for example, sets 50.
		/// </summary>
		private void OnProgress(string o)
		{
			if (quarterMark == o) {
				SetProgress(25);
				return;
			}
			if (halfMark == o) {
				SetProgress(50);
				return;
			}
			if (threeQuarterMark == o) {
				SetProgress(75);
				return;
			}
			if (fullMark == o) {
				SetProgress(100);
			}
		}
	}

	internal sealed class TimedRewardController : ViewMediator<TimedRewardController>
	{
		private readonly string adUnitId;
		private readonly UnityUpdateHandlerCallbackHelper updateHelper;
		private readonly string windowViewName;
		private readonly string waitViewName;
		private AnalyticsBridge bridge;
		private RewardWindowPresenter window;
		private LoadingWaitController waitController;
		private RewardProgress progress;
		private RewardConfig config;
		private RewardLoader loader;
		private readonly string prefsKey;
		private readonly Serializer serializer;

		private static readonly string[] Tags = new [] {
			Messages2.Ja()
		};

		/// <summary>
		/// o is the ad unit id given to each new bridge, q and r are the window and wait view
		/// names, and p drives OnTick through updateHelper.
		/// </summary>
		public TimedRewardController(string o, CallbackScheduler p, string q, string r)
		{
			prefsKey = Messages2.iv();
			serializer = new Serializer(null);
			adUnitId = o;
			updateHelper = new UnityUpdateHandlerCallbackHelper(p, OnTick);
			config = new RewardConfig();
			windowViewName = q;
			waitViewName = r;
		}

		public static bool SetTag(string o)
		{
			return Enumerables.A<string>(Tags, o);
		}

		public override void Activate()
		{
			((Context<TimedRewardController>)this).B().Attach(this, new [] { EventKey<Refreshed>.BCc });
		}

		public override void HandleMessage(IMessage o)
		{
			if (EventKey<Refreshed>.BCc == ((IMessage)o).GetKey()) {
				waitController.View();
			}
		}

		public override void GetSettings()
		{
			waitController = new LoadingWaitController(base.GetName(), waitViewName);
			waitController.AddItemsChangedHandler(OnButtonClicked);
			base.GetSettings();
		}

		/// <summary>
		/// Teardown stops ticking, saves progress and closes the window, then pauses the bridge,
		/// detaches all seven handlers and disposes the loader before the bridge.
		/// </summary>
		public override void GetContext()
		{
			updateHelper.Dispose();
			if (null != progress) {
				SaveProgress(progress);
			}
			CloseWindow();
			if (null != bridge) {
				bridge.Pause();
				bridge.Started -= OnStarted;
				bridge.Stopped -= OnStopped;
				bridge.Failed -= OnErrorReceived;
				bridge.Completed -= OnCompleted;
				bridge.Skipped -= OnSkipped;
				bridge.Rewarded -= OnRewarded;
				bridge.Closed -= OnClosed;
				loader.Dispose();
				bridge.Dispose();
				bridge = null;
			}
			base.GetContext();
		}

		/// <summary>
		/// TradeClick either grants the reward when enough views are counted or, while Available,
		/// marks the progress Claimed and advances the loader.
		/// </summary>
		private void OnButtonClicked(object o, PayloadEventArgs p)
		{
			switch (p.GetSource()) {
				case ButtonAction.TradeClick:
				if (IsRewardReady) {
					GrantReward();
					CloseWindow();
				} else {
					if (RewardProgress.RewardPhase.Available == progress.Phase) {
						progress.Phase = RewardProgress.RewardPhase.Claimed;
						loader.Advance();
					}
				}
				break;
				case ButtonAction.Tu:
				CloseWindow();
				break;
				case ButtonAction.TU:
				OpenWindow();
				break;
			}
		}

		/// <summary>
		/// While the window is open in the Exceeded phase, the window reopens once the cooldown
		/// passes, which recomputes the phase and sets up the bridge.
		/// </summary>
		private void OnTick(float o)
		{
			if (null != window && IsCooldownOver && RewardProgress.RewardPhase.Exceeded == progress.Phase) {
				OpenWindow();
			}
		}

		/// <summary>
		/// Progress is loaded lazily. Only the Waiting phase creates the bridge (once) and a fresh
		/// loader on it, and a bridge that is not running is initialized last.
		/// </summary>
		private void OpenWindow()
		{
			if (null == progress) {
				progress = LoadProgress();
			}
			UpdatePhase();
			if (RewardProgress.RewardPhase.Waiting == progress.Phase) {
				if (null == bridge) {
					bridge = new AnalyticsBridge(adUnitId);
					bridge.Started += OnStarted;
					bridge.Stopped += OnStopped;
					bridge.Failed += OnErrorReceived;
					bridge.Completed += OnCompleted;
					bridge.Skipped += OnSkipped;
					bridge.Rewarded += OnRewarded;
					bridge.Closed += OnClosed;
				}
				loader = new RewardLoader(bridge);
			}
			if (null == window) {
				window = new RewardWindowPresenter(base.GetName(), windowViewName, config, progress);
				window.AddItemsChangedHandler(OnButtonClicked);
			}
			updateHelper.Register();
			if (null != bridge && !bridge.IsRunning()) {
				bridge.Initialize();
			}
		}

		/// <summary>
		/// Keeps the bridge and progress; resetting the loader pauses the bridge.
		/// </summary>
		private void CloseWindow()
		{
			updateHelper.Unregister();
			if (null != window) {
				window.Dispose();
				window = null;
			}
			if (null != loader) {
				loader.Reset();
			}
		}

		/// <summary>
		/// The checks run in priority order. With MinShows 2 and SessionViews 2 the phase is Reward
		/// even while the cooldown is running.
		/// </summary>
		private void UpdatePhase()
		{
			if (IsRewardReady) {
				progress.Phase = RewardProgress.RewardPhase.Reward;
				return;
			}
			if (!IsCooldownOver) {
				progress.Phase = RewardProgress.RewardPhase.Exceeded;
				return;
			}
			if (null != bridge && bridge.IsRunning()) {
				progress.Phase = RewardProgress.RewardPhase.Available;
				return;
			}
			progress.Phase = RewardProgress.RewardPhase.Waiting;
		}

		/// <summary>
		/// With a clock value T, NextAvailableTicks becomes T + 450,000,000. IsCooldownOver is then
		/// false, so the UpdatePhase call at the end yields Exceeded.
		/// </summary>
		private void GrantReward()
		{
			progress.SessionViews = 0;
			progress.NextAvailableTicks = ((TrackerBase)base.GetName()).Context().GetTotalBytes() + config.CooldownTicks;
			SaveProgress(progress);
			((Context<TimedRewardController>)this).b().A(new AddItemsCommand {
				  Entries = new MappedEntry[] { ((TrackerBase)base.GetName()).Store().Section6().Find(config.RewardItemId) }
			}
			          );
			UpdatePhase();
		}

		private bool IsRewardReady
		{
			get { return config.MinShows <= progress.SessionViews; }
		}

		/// <summary>
		/// Compares the context's GetTotalBytes value, used here on the same scale as
		/// NextAvailableTicks. A fresh progress has 0, so its cooldown counts as over at once.
		/// </summary>
		private bool IsCooldownOver
		{
			get { return ((TrackerBase)base.GetName()).Context().GetTotalBytes() >= progress.NextAvailableTicks; }
		}

		/// <summary>
		/// On bridge start, a Waiting progress becomes Available and the loader's Claim starts a
		/// session.
		/// </summary>
		private void OnStarted()
		{
			WriteLog(Messages2.iW());
			if (RewardProgress.RewardPhase.Waiting == progress.Phase) {
				progress.Phase = RewardProgress.RewardPhase.Available;
				loader.Claim();
			}
		}

		private void OnStopped()
		{
			WriteLog(Messages2.iw());
			((Dispatcher)((Context<TimedRewardController>)this).B()).A(new SceneRequest(new DataWidget(this, base.GetName(), Messages2.iX(), Messages2.ix(), Messages2.gz(), Messages2.HA(), Messages2.fV()), this, null));
		}

		/// <summary>
		/// The Loading phase is shown by the window with the same view as Waiting.
		/// </summary>
		private void OnErrorReceived()
		{
			WriteLog(Messages2.iY());
			progress.Phase = RewardProgress.RewardPhase.Loading;
		}

		/// <summary>
		/// A view is counted only when the loader is Completed with progress above zero.
		/// WatchedPercent adds that progress, for example 75 after one view that reached the
		/// three-quarter mark.
		/// </summary>
		private void OnCompleted()
		{
			WriteLog(Messages2.iy() + loader.GetState() + Messages2.Cq() + loader.GetProgress());
			if (RewardLoader.LoaderState.Completed == loader.GetState()) {
				if (0 < loader.GetProgress()) {
					progress.TotalViews = progress.TotalViews + 1;
					progress.SessionViews = progress.SessionViews + 1;
					progress.WatchedPercent = progress.WatchedPercent + loader.GetProgress();
				}
				SaveProgress(progress);
				loader.Reset();
				// Another session is claimed unless the reward is ready and the cooldown is over.
				if (!IsRewardReady || !IsCooldownOver) {
					loader.Claim();
				}
				UpdatePhase();
			}
		}

		private void OnSkipped()
		{
			WriteLog(Messages2.iZ());
		}

		/// <summary>
		/// Ignored once the loader is Completed. Otherwise it resets, recomputes the phase and
		/// dispatches the same SceneRequest as OnStopped.
		/// </summary>
		private void OnRewarded()
		{
			WriteLog(Messages2.iz());
			if (RewardLoader.LoaderState.Completed == loader.GetState()) {
				return;
			}
			loader.Reset();
			UpdatePhase();
			((Dispatcher)((Context<TimedRewardController>)this).B()).A(new SceneRequest(new DataWidget(this, base.GetName(), Messages2.iX(), Messages2.ix(), Messages2.gz(), Messages2.HA(), Messages2.fV()), this, null));
		}

		/// <summary>
		/// Same handling as OnRewarded: skip when Completed, otherwise reset, recompute the phase
		/// and dispatch the request.
		/// </summary>
		private void OnClosed()
		{
			WriteLog(Messages2.JA());
			if (RewardLoader.LoaderState.Completed == loader.GetState()) {
				return;
			}
			loader.Reset();
			UpdatePhase();
			((Dispatcher)((Context<TimedRewardController>)this).B()).A(new SceneRequest(new DataWidget(this, base.GetName(), Messages2.iX(), Messages2.ix(), Messages2.gz(), Messages2.HA(), Messages2.fV()), this, null));
		}

		/// <summary>
		/// A missing or empty stored string, or any deserialization exception, yields a fresh
		/// progress with every counter at zero.
		/// </summary>
		private RewardProgress LoadProgress()
		{
			string o = PlayerPrefs.GetString(prefsKey, string.Empty);
			if (string.IsNullOrEmpty(o)) {
				return new RewardProgress();
			}

			try {
				return serializer.DeserializeTyped<RewardProgress>(o, null);
			} catch (Exception) {
				return new RewardProgress();
			}
		}

		/// <summary>
		/// Any exception from serializing or writing is swallowed, and the stored value then stays
		/// as it was.
		/// </summary>
		private void SaveProgress(RewardProgress o)
		{
			try {
				string p = serializer.Serialize(o);
				PlayerPrefs.SetString(prefsKey, p);
			} catch (Exception) {
			}
		}

		private void WriteLog(string o)
		{
		}
	}
}
