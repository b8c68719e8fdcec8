namespace Algorithms
{
	/// <summary>
	/// Holds a single client configuration.
	/// </summary>
	public class ValueSlot
	{
		private global::Common2.ClientConfig value;

		/// <summary>
		/// Returns ClientConfig.Zero until SetValue has been called.
		/// </summary>
		public global::Common2.ClientConfig GetValue()
		{
			return value;
		}

		public void SetValue(global::Common2.ClientConfig newValue)
		{
			value = newValue;
		}
	}
}
