/*
 * Shows the reward window and keeps its visible sub-window in step with a RewardProgress. The
 * constructor subscribes to Changed, and each change selects the GameObject mapped to the current
 * phase. The view stays hidden while three placeholders are bound, and it becomes visible only
 * after loading completes and the first phase window is shown.
 */
using System;
using System.Collections.Generic;
using App.Actions;
using App.Scenes;
using Configuration;
using Core;
using Life.Unity.Utility;
using Text2;
using UnityEngine;

namespace Views
{
	public sealed class RewardWindowPresenter : WidgetBase
	{
		private ApplicationViewMonoBehaviour.DialogueCinemaOverviewBase dialogue;
		private RewardProgress progress;
		private RewardConfig config;
		private Dictionary<RewardProgress.RewardPhase, GameObject> windows;

		public RewardWindowPresenter(ContactPresenter o, string p, RewardConfig q, RewardProgress r) : base(o)
		{
			progress = r;
			config = q;
			r.Changed += OnProgressChanged;
			base.LoadView(p);
		}

		/// <summary>
		/// Unsubscribing here stops the shared progress from calling into a disposed presenter.
		/// </summary>
		public override void Dispose()
		{
			progress.Changed -= OnProgressChanged;
			base.Dispose();
		}

		private void OnProgressChanged(RewardProgress o)
		{
			// Changes that arrive before NotifyReady sets the dialogue are dropped;
			// HandleLoadComplete shows the phase at that point.
			if (null == dialogue) {
				return;
			}
			ShowPhase(o.Phase);
		}

		private void ShowPhase(RewardProgress.RewardPhase o)
		{
			// The map is built on first use because the dialogue's windows exist only after
			// NotifyReady. Loading, Waiting and Claimed share the waiting window, and Unknown
			// shares Available.
			if (null == windows) {
				windows = new Dictionary<RewardProgress.RewardPhase, GameObject>();
				windows.Add(RewardProgress.RewardPhase.Exceeded, dialogue.WindowExeeded);
				windows.Add(RewardProgress.RewardPhase.Loading, dialogue.WindowWaiting);
				windows.Add(RewardProgress.RewardPhase.Waiting, dialogue.WindowWaiting);
				windows.Add(RewardProgress.RewardPhase.Claimed, dialogue.WindowWaiting);
				windows.Add(RewardProgress.RewardPhase.Available, dialogue.WindowAvailable);
				windows.Add(RewardProgress.RewardPhase.Reward, dialogue.WindowReward);
				windows.Add(RewardProgress.RewardPhase.Unknown, dialogue.WindowAvailable);
			}
			// The window is shown only when the current content differs, so repeated changes
			// within one phase do not re-show it.
			if (dialogue.GetContentItems() != windows[progress.Phase]) {
				dialogue.ShowWindow(windows[progress.Phase]);
			}
		}

		protected override void NotifyReady()
		{
			View().c(false);
			View().B(true);
			dialogue = View().B() as ApplicationViewMonoBehaviour.DialogueCinemaOverviewBase;
			dialogue.GetPropertyBag().SetValue(Messages2.LY(), PlaceholderExtensions.ToPlaceholder(this, GetSessionViews));
			dialogue.GetPropertyBag().SetValue(Messages2.aCU(), PlaceholderExtensions.ToPlaceholder(this, GetMaxShows));
			dialogue.GetPropertyBag().SetValue(Messages2.aCu(), PlaceholderExtensions.ToPlaceholder(this, GetRemainingTime));
			View().B().OnLoadComplete += HandleLoadComplete;
			View().B().A(scope);
			base.NotifyReady();
		}

		private void HandleLoadComplete(object o, EventArgs p)
		{
			View().B().OnLoadComplete -= HandleLoadComplete;
			ShowPhase(progress.Phase);
			View().c(true);
		}

		private object GetSessionViews(object o)
		{
			return progress.SessionViews;
		}

		private object GetMaxShows(object o)
		{
			return config.MaxShows;
		}

		/// <summary>
		/// For example, 450,000,000 ticks remaining gives 45 seconds for GetTimeString. After the
		/// cooldown has passed the seconds become negative.
		/// </summary>
		private object GetRemainingTime(object o)
		{
			long p = ((TrackerBase)scope).Context().GetTotalBytes();
			return UnityUIHelper.GetTimeString((int)new TimeSpan(progress.NextAvailableTicks - p).TotalSeconds);
		}
	}
}
