/*
 * Holds reward-viewing progress that is saved between sessions, together with a fixed reward
 * configuration. Each RewardProgress property setter stores its value and then raises Changed with
 * the instance, so listeners such as the reward window refresh after every single field write.
 */
using System;
using Behaviors;

namespace App.Scenes
{
	public sealed class RewardProgress
	{
		private Action<RewardProgress> changed;
		/// <summary>
		/// Only these four counters carry JsonMember names; Phase and the Changed handlers have
		/// none.
		/// </summary>
		[JsonMember(PropertyName = "vo")]
		private int totalViews;
		[JsonMember(PropertyName = "vs")]
		private int sessionViews;
		[JsonMember(PropertyName = "rp")]
		private int watchedPercent;
		[JsonMember(PropertyName = "ivft")]
		private long nextAvailableTicks;
		/// <summary>
		/// Phase is not marked like the counters, so TimedRewardController recomputes it through
		/// UpdatePhase after loading progress.
		/// </summary>
		private RewardPhase phase;

		public event Action<RewardProgress> Changed
		{
			add { changed += value; }
			remove { changed -= value; }
		}

		public int TotalViews
		{
			get { return totalViews; }
			set {
				totalViews = value;
				NotifyChanged();
			}
		}

		public int SessionViews
		{
			get { return sessionViews; }
			set {
				sessionViews = value;
				NotifyChanged();
			}
		}

		public int WatchedPercent
		{
			get { return watchedPercent; }
			set {
				watchedPercent = value;
				NotifyChanged();
			}
		}

		public long NextAvailableTicks
		{
			get { return nextAvailableTicks; }
			set {
				nextAvailableTicks = value;
				NotifyChanged();
			}
		}

		public RewardPhase Phase
		{
			get { return phase; }
			set {
				phase = value;
				NotifyChanged();
			}
		}

		/// <summary>
		/// A null delegate means no listener is attached, and the write then passes silently.
		/// </summary>
		private void NotifyChanged()
		{
			if (null != changed) {
				changed(this);
			}
		}

		public enum RewardPhase
		{
			Unknown = -1,
			Waiting = 0,
			Available = 1,
			Claimed = 2,
			Loading = 3,
			Exceeded = 4,
			Reward = 5
		}
	}

	public class RewardConfig
	{
		/// <summary>
		/// Forty-five seconds is 450,000,000 ticks, which is added to the current clock value when
		/// a reward is granted.
		/// </summary>
		public readonly long CooldownTicks = TimeSpan.FromSeconds(45d).Ticks;
		public readonly int MaxShows = 2;
		public readonly int MinShows = 2;
		public readonly uint RewardItemId = 8082u;
	}
}
