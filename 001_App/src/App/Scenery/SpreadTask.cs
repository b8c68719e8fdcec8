/*
 * Chooses a strategy from the target query's Limit: 55 and 174 use PlanNearby, 75 uses
 * PlanForward, and any other value does nothing. Both strategies first add the blocks' unseen hits
 * to a shared assigned list. They then try blocks in order and stop a round at the first block
 * whose placement helper reports success. PlanForward also caps its rounds by how many points are
 * already assigned.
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

	public class SpreadTask : TaskBase
	{
		#region 私有成员

		readonly List<MapItem> assigned = new List<MapItem>();

		#endregion

		#region 构造

		/// <param name="o">计划模板</param>
		/// <param name="p">实际命令</param>
		public SpreadTask(GroupRecord o, TimedRecord p, ISession q)
			: base(o, p, q)
		{
		}

		#endregion

		#region 重写

		public override void Execute()
		{
			base.Execute();
			// The same limits decide in TaskController which task class is created.
			switch (((Query)target).Limit)
			{
				case 55:
				case 174:
					PlanNearby(target, node);
					break;
				case 75:
					PlanForward(target, node);
					break;
			}
		}

		/// <summary>
		/// Called with the task's own template and record. Because the first loop filters out hits
		/// that are already assigned, only the first round adds hits, unless EnumerateHits yields
		/// new ones later.
		/// </summary>
		void PlanNearby(GroupRecord o, TimedRecord p)
		{
			//--采用近视法			
			var _canBuildCount = GetRequiredCount() - CountOpenSlots();
			for (long i = 0; i < _canBuildCount; i++)
			{
				foreach (var __item in ((Query)o).Targets())
				{
					var _point = __item as Block;
					// Hits are collected without claiming a unit; only TryAssignNearby below sends
					// requests.
					foreach (var item in _point.EnumerateHits(GetMap(), false).Where(IsFresh))
					{
						assigned.Add(item);
					}
				}
			}
			//--设置目标点
			for (long i = 0; i < _canBuildCount; i++)
			{
				foreach (var __item in ((Query)o).Targets())
				{
					var _point = __item as Block;
					if (TryAssignNearby(_point))
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Example: required 6, open 2, assigned 1 gives min(4, 5) = 4 rounds. If those rounds
		/// bring the assigned count to 4, the recomputed cap is min(4, 2) = 2 rounds for the final
		/// loop.
		/// </summary>
		void PlanForward(GroupRecord o, TimedRecord p)
		{
			//--采用近视法
			var _canBuildCount = GetRequiredCount() - CountOpenSlots();
			//--已确定的任务,如果不足以支撑目标需求,需要重新计算
			_canBuildCount = Math.Min(_canBuildCount, GetRequiredCount() - assigned.Count);
			//--全部目标
			for (long i = 0; i < _canBuildCount; i++)
			{
				foreach (var __item in ((Query)o).Targets())
				{
					var _point = __item as Block;
					foreach (var item in _point.EnumerateHits(GetMap(), false).Where(IsFreshTarget))
					{
						assigned.Add(item);
					}
				}
			}
			//--重新计算
			_canBuildCount = Math.Min(_canBuildCount, GetRequiredCount() - assigned.Count);
			//--范围内目标
			for (long i = 0; i < _canBuildCount; i++)
			{
				foreach (var __item in ((Query)o).Targets())
				{
					var _point = __item as Block;
					// The final loop adds any still-unseen hits of the block before trying it, so
					// the list stays current for the next recalculation.
					foreach (var item in _point.EnumerateHits(GetMap(), false).Where(IsFreshInRange))
					{
						assigned.Add(item);
					}
					//--如果设置场景点成功,检查下一个标签
					if (TryAssignForward(_point))
					{
						// Success moves on to the next round instead of trying the remaining
						// blocks.
						break;
					}
				}
			}
		}

		#endregion

		#region 方法

		/// <summary>
		/// All three predicates check the same assigned list, so every collecting loop in this
		/// class filters the same way.
		/// </summary>
		bool IsFresh(MapItem o)
		{
			return !assigned.Contains(o);
		}

		bool IsFreshTarget(MapItem o)
		{
			return !assigned.Contains(o);
		}

		bool IsFreshInRange(MapItem o)
		{
			return !assigned.Contains(o);
		}

		#endregion
	}
}
