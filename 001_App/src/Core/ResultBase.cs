namespace Core
{
	/// <summary>
	/// Id is nullable, so an absent id is distinct from zero.
	/// </summary>
	public abstract class ResultBase
	{
		#region fields

		/// <summary>
		/// The id.
		/// </summary>
		public long? Id;

		/// <summary>
		/// The label.
		/// </summary>
		public string Label;

		#endregion
	}
}
