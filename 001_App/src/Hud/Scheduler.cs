/*
 * Forwards local notification scheduling and cancelling to a Java class through static
 * AndroidJavaClass calls; on other platforms javaClass stays null and every method does nothing.
 */
namespace Hud
{
	using UnityEngine;
	using Strings = Text2.Messages2;

	public sealed class Scheduler
	{
		private readonly AndroidJavaClass javaClass;

		public Scheduler()
		{
			if (Application.platform != RuntimePlatform.Android)
			{
				return;
			}
			this.javaClass = new AndroidJavaClass(Strings.jV());
		}

		public void Schedule(string title, string message, string extra, int delay, int id)
		{
			if (null != this.javaClass)
			{
				this.javaClass.CallStatic(Strings.jv(), title, message, extra, delay, id);
			}
		}

		public void ScheduleRepeating(string title, string message, string extra, int delay, int interval, int id, int reserved = 14)
		{
			if (null != this.javaClass)
			{
				this.javaClass.CallStatic(Strings.jW(), title, message, extra, delay, interval, id);
			}
		}

		/// <summary>
		/// Each id is cancelled with one static call and each repeating id with another; on Android
		/// both sequences must be non-null.
		/// </summary>
		public void Cancel(System.Collections.Generic.IEnumerable<int> ids, System.Collections.Generic.IEnumerable<int> repeatingIds)
		{
			if (null != this.javaClass)
			{
				foreach (int id in ids)
				{
					this.javaClass.CallStatic(Strings.jw(), id);
				}
				foreach (int repeatingId in repeatingIds)
				{
					this.javaClass.CallStatic(Strings.jX(), repeatingId);
				}
			}
		}
	}
}
