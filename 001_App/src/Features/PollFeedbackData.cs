/*
 * Holds the fields of one poll answer for the feedback dialog. Title is fixed by the constructor.
 * Id is set later through UpdateId, and Key through UpdateTitle, which writes only Key. Dispose
 * releases nothing.
 */
using System;

namespace Features
{
	public class PollFeedbackData : IDisposable
	{
		public int Id { get; private set; }

		public string Key { get; private set; }

		public string Title { get; private set; }

		public PollFeedbackData(string title)
		{
			this.Title = title;
		}

		public void Dispose()
		{
		}

		public void UpdateId(int id)
		{
			this.Id = id;
		}

		public void UpdateTitle(string key)
		{
			this.Key = key;
		}
	}
}
