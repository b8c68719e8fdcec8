/*
 * A task that plans nothing: Execute only runs the base behaviour, so only IsComplete decides when
 * this task is finished.
 */
namespace App.Scenery
{
	using System.Collections.Generic;
	using Features;
	using Handlers;
	using global::Views;
	using Nodes;

	public class IdleTask : TaskBase
	{
		#region 私有成员

		readonly List<MapItem> items = new List<MapItem>();

		#endregion

		#region 构造

		/// <param name="o">计划模板</param>
		/// <param name="p">实际命令</param>
		public IdleTask(GroupRecord o, TimedRecord p, ISession q)
			: base(o, p, q)
		{
		}

		#endregion

		#region 重写

		public override void Execute()
		{
			base.Execute();
		}

		#endregion
	}
}
