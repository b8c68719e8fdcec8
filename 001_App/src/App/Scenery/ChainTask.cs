/*
 * On each run, works out how many rounds are still needed. Each round walks the target query's
 * blocks in order and drops any hit reserved earlier. It reserves the first remaining hit that
 * TryAssignTarget accepts, at most one hit per block per round.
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

	public class ChainTask : TaskBase
	{
		#region 私有成员

		/// <summary>
		/// Kept across Execute calls so that a later call never offers the same hit again.
		/// </summary>
		readonly List<MapItem> reserved = new List<MapItem>();

		#endregion

		#region 构造

		/// <param name="o">计划模板</param>
		/// <param name="p">实际命令</param>
		public ChainTask(GroupRecord o, TimedRecord p, ISession q)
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
			// For example, a required count of 5 with 3 open slots gives two rounds; if the open
			// slots reach the required count, the count is zero or negative and nothing runs.
			for (long i = 0; i < _canBuildCount; i++)
			{
				foreach (var __item in ((Query)target).Targets())
				{
					var _point = __item as Block;
					var _items = _point.EnumerateHits(GetMap(), true).Where(IsUnreserved);
					if (null != _items)
					{
						foreach (var item in _items)
						{
							if (TryAssignTarget(item, true))
							{
								reserved.Add(item);
								break;
							}
						}
					}
				}
			}
		}

		#endregion

		#region 方法

		bool IsUnreserved(MapItem o)
		{
			return !reserved.Contains(o);
		}

		#endregion
	}
}
