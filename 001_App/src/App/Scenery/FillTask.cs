/*
 * Each run reserves action points for the target's blocks, one point per round, through
 * FindReservation. Points found are added to a list that lasts across runs, so later runs need
 * fewer rounds.
 */
namespace App.Scenery
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Features;
	using Handlers;
	using global::Views;
	using Nodes;

	public class FillTask : TaskBase
	{
		#region 私有成员

		readonly List<MapItem> reserved = new List<MapItem>();
		#endregion

		#region 构造

		/// <param name="o">计划模板</param>
		/// <param name="p">实际命令</param>
		public FillTask(GroupRecord o, TimedRecord p, ISession q)
			: base(o, p, q)
		{
		}

		#endregion

		#region 重写

		public override void Execute()
		{
			base.Execute();
			//--采用近视法
			var _canBuildCount = GetRequiredCount() - CountOpenSlots();
			//--已确定的任务,如果不足以支撑目标需求,需要重新计算
			_canBuildCount = Math.Min(_canBuildCount, GetRequiredCount() - reserved.Count);
			// The round count is min(required − open, required − reserved); for example, required
			// 5, open 1 and reserved 3 gives min(4, 2) = 2. The break ends the block scan after
			// the first success, so each round adds at most one point.
			for (long i = 0; i < _canBuildCount; i++)
			{
				foreach (var __item in ((Query)target).Targets())
				{
					var _point = FindReservation(__item as Block);
					//--如果返回了新的操作点,可对其行为,否则不变
					if (null != _point)
					{
						reserved.Add(_point);
						break;
					}
				}
			}
		}

		#endregion
	}
}
