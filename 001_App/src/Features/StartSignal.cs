/*
 * Empty message; when it arrives, TaskController subscribes to record events.
 */
namespace Features
{
	using App.Actions;

	public sealed class StartSignal : DataModel<StartSignal>
	{
		#region 构造

		public StartSignal()
		{
		}

		#endregion
	}
}
