/*
 * Empty message; when it arrives, TaskController unsubscribes from record events.
 */
namespace Features
{
	using App.Actions;

	public sealed class TickSignal : DataModel<TickSignal>
	{
		#region 构造

		public TickSignal()
		{
		}

		#endregion
	}
}
