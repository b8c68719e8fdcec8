/*
 * Event data that carries the originating button action, a label and an optional payload; the
 * shorter constructors chain into the three-argument one, and private setters keep every value
 * fixed after that.
 */
using System;

namespace Game2
{
	public class PayloadEventArgs : EventArgs
	{
		private ButtonAction source;
		private string label;
		private object payload;

		/// <summary>
		/// Label defaults to an empty string, not null, while payload defaults to null.
		/// </summary>
		public PayloadEventArgs(ButtonAction source)
			: this(source, string.Empty, null)
		{
		}

		public PayloadEventArgs(ButtonAction source, string label)
			: this(source, label, null)
		{
		}

		public PayloadEventArgs(ButtonAction source, string label, object payload)
		{
			this.SetSource(source);
			this.SetLabel(label);
			this.SetPayload(payload);
		}

		public ButtonAction GetSource()
		{
			return this.source;
		}

		private void SetSource(ButtonAction value)
		{
			this.source = value;
		}

		public string GetLabel()
		{
			return this.label;
		}

		private void SetLabel(string value)
		{
			this.label = value;
		}

		public object GetPayload()
		{
			return this.payload;
		}

		private void SetPayload(object value)
		{
			this.payload = value;
		}
	}
}
