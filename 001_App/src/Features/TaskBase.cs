/*
 * Base class for planning tasks. It holds the plan template, the timed record and the session, and
 * gives subclasses helpers that read the map, count open and required slots, and send requests on
 * the session's command queue. Each assignment helper sends item requests and sets a local success
 * flag inside their callbacks. Its return value therefore covers only callbacks that ran before it
 * returned. IsComplete checks whether the record's label set already contains the template's id.
 */
namespace Features
{
	using System;
	using System.Linq;
	using Logging;
	using Algorithms;
	using Commands;
	using Core;
	using Configuration;
	using Archive;
	using Game2;
	using App.Threading;
	using App.Views;
	using App.Actions;
	using Handlers;
	using Views;
	using AnimationData;
	using Nodes;
	using Messages;
	using Sessions;
	using Models;
	using TutorialSteps;

	/// <summary>
	/// 计划实体接口
	/// </summary>
	public abstract class TaskBase
	{
		#region 私有成员

		/// <summary>
		/// The template this task plans for; its Id marks completion, and as a Query it supplies
		/// Minimum and Limit.
		/// </summary>
		protected GroupRecord target;
		/// <summary>
		/// The record the plan serves; its label set, parent and length feed IsComplete,
		/// CountOpenSlots and GetLimit.
		/// </summary>
		protected TimedRecord node;
		/// <summary>
		/// The session through which all map, registry and command access goes.
		/// </summary>
		protected ISession context;

		#endregion

		#region 保护成员

		/// <summary>
		/// 获取类型工厂
		/// </summary>
		protected ContactPresenter GetWorld()
		{
			return context.GetName();
		}

		/// <summary>
		/// 获取 IoC装饰器
		/// </summary>
		protected NotificationContext GetSessionService()
		{
			return ((IEntity)context).GetSettings();
		}

		/// <summary>
		/// 获取 IoC消息控制接口
		/// </summary>
		protected IEntityContext GetBus()
		{
			return ((IEntity)context).GetContext();
		}

		/// <summary>
		/// 获取 IoC消息发送接口
		/// </summary>
		protected Command GetCommandQueue()
		{
			return ((IEntity)context).GetTransform();
		}

		#endregion

		#region 构造

		public TaskBase(GroupRecord o, TimedRecord p, ISession q)
		{
			target = o;
			node = p;
			context = q;
		}

		#endregion

		#region 公共成员

		/// <summary>
		/// 执行命令
		/// </summary>
		public virtual void Execute()
		{
		}

		/// <summary>
		/// 是否已经完成了
		/// </summary>
		public bool IsComplete()
		{
			// A template counts as done once its id appears in the record's label set;
			// TaskController then drops the plan.
			return node.GetLabelSet().Contains(target.Id);
		}

		#endregion

		#region 方法

		protected SecondaryItem GetMap()
		{
			return GetSessionService().Get<TrackedItems>().Root();
		}

		/// <summary>
		/// 获取目标支持的剩余上限
		/// </summary>
		protected long CountOpenSlots()
		{
			// The template computes this from the record's parent, calling GetLimit for each
			// template it evaluates.
			return target.Accepts(((Sessions.MessageBase)node).GetParent(), GetLimit);
		}

		/// <summary>
		/// 已经确定的任务值
		/// </summary>
		protected long GetRequiredCount()
		{
			// The query's Minimum; subclasses subtract open slots or reserved counts from it to
			// get their round counts.
			return ((Query)target).Minimum;
		}

		/// <summary>
		/// 获取建造的目标地域
		/// </summary>
		protected bool TryFindSpot(Block o, out GridCoord p)
		{
			// Scans each region's rectangle, bounds inclusive, with X in the outer loop. It
			// returns the first cell the block accepts as clear of neighbours; a region spanning X
			// 0..1 and Y 0..1 is tried as (0,0), (0,1), (1,0), (1,1).
			var _items = MapRegion.Load(((TrackerBase)context.GetName()).Context());
			p = new GridCoord();
			Life.Unity.Utility.UnityConversionHelper.FloatToTile(0f, 0f, 0f);
			foreach (var item in _items)
			{
				for (int i = (int)item.HasModelType().MinX(); i <= (int)item.HasModelType().MaxX(); i++)
				{
					for (int j = (int)item.HasModelType().MinY(); j <= (int)item.HasModelType().MaxY(); j++)
					{
						var _math = new GridCoord(i, 0, j);
						if (o.IsClearOfNeighbors(GetMap(), _math.Column, _math.Layer))
						{
							p = _math;
							return true;
						}
					}
				}
			}
			// No region had a clear cell, and this includes the case of no regions at all; p keeps
			// its default value.
			return false;
		}

		/// <summary>
		/// 请求区块所属的单位放置到可用位置
		/// </summary>
		protected bool TryAssignNearby(Block o)
		{
			// Builders owned by the block each get an item request. The callback places them once
			// ownership is confirmed and TryFindSpot finds a cell. The loop stops requesting only
			// if an earlier callback has already set _over.
			var _over = false;
			foreach (var item in ((EntityRegistry<Component2>)((TrackerBase)GetWorld()).Store().Section12()).FindByCategory(ShortcutKey.Builder).Where(ins => (ModelEntity)ins.GetOwner() == o))
			{
				if (_over)
				{
					break;
				}
				GetCommandQueue().Send(new ItemRequest { Item = item, Callback = _o =>
				{
					GridCoord _gt;
					if (EffectTable.Own == _o.GetParent() && TryFindSpot(o, out _gt))
					{
						// The found cell's Column and Layer are passed as the request's count and
						// step.
						GetCommandQueue().Send(new PlaceManyRequest { source = _o, location = GetMap(), count = _gt.Column, step = _gt.Layer });
						_over = true;
					}
				}});
			}
			return _over;
		}

		/// <summary>
		/// 有命中目标时请求单位前往该目标,否则请求区块所属单位放置到可用位置
		/// </summary>
		protected bool TryAssignForward(Block o)
		{
			var _over = false;
			// With a hit in one of the four handled states, movers whose children contain the
			// hit's footprint are sent to it. Without a hit, this falls back to the same builder
			// placement as TryAssignNearby. A hit in any other state sends nothing and returns
			// false.
			var _ponit = o.FindHit(GetMap(), true);
			if (null != _ponit)
			{
				if (_ponit.GetNode() == ErrorCode.Blocked || _ponit.GetNode() == ErrorCode.Distant || _ponit.GetNode() == ErrorCode.Reachable || _ponit.GetNode() == ErrorCode.Adjacent)
				{
					foreach (var item in ((EntityRegistry<Component2>)((TrackerBase)GetWorld()).Store().Section12()).FindByCategory(ShortcutKey.Mover).Where(ins => ins.Children().Contains((RequirementNode)_ponit.GetFootprint())))
					{
						if (_over)
						{
							break;
						}
						GetCommandQueue().Send(new ItemRequest
						{
							Item = item, Callback = _o =>
							{
								if(EffectTable.Own == _o.GetParent())
								{
									// Unlike the builder path, the placement targets the hit
									// itself rather than a cell from TryFindSpot.
									GetCommandQueue().Send(new PlaceRequest { source = _o, location = GetMap(), target = _ponit });
									_over = true;
								}
							}
						});
					}
				}
			}
			else
			{
				foreach (var item in ((EntityRegistry<Component2>)((TrackerBase)GetWorld()).Store().Section12()).FindByCategory(ShortcutKey.Builder).Where(ins => (ModelEntity)ins.GetOwner() == o))
				{
					if (_over)
					{
						break;
					}
					GetCommandQueue().Send(new ItemRequest
					{
						Item = item, Callback = _o =>
						{
							GridCoord _gt;
							if (EffectTable.Own == _o.GetParent() && TryFindSpot(o, out _gt))
							{
								GetCommandQueue().Send(new PlaceManyRequest { source = _o, location = GetMap(), count = _gt.Column, step = _gt.Layer });
								_over = true;
							}
						}
					});
				}
			}
			return _over;
		}

		/// <summary>
		/// 尝试为目标点发起行动,必要时先查询范围
		/// </summary>
		/// <param name="o">命令点</param>
		/// <param name="p">是否听从其它点约束</param>
		protected bool TryAssignTarget(MapItem o, bool p)
		{
			// Reachable or adjacent points are started at once and return true. A distant point
			// with p set claims the first scout item, with Count 3, and queries it. If the query
			// succeeds and the point has since become reachable or adjacent, the point is started.
			// All other cases return false without starting anything.
			if (ErrorCode.Reachable == o.GetNode() || ErrorCode.Adjacent == o.GetNode())
			{
				GetCommandQueue().Send(new BasicRequest { Source = o, Context = new StartEvent() });
				return true;
			}
			var _over = false;
			if (p)
			{
				switch (o.GetNode())
				{
					case ErrorCode.Distant:
						var _range = ((EntityRegistry<Component2>)((TrackerBase)GetWorld()).Store().Section12()).FindByCategory(ShortcutKey.Scout).FirstOrDefault();
						if (null != _range)
						{
							GetCommandQueue().Send(new ItemRequest
							{
								Item = _range, Count = 3, Callback = _o =>
								{
									if (EffectTable.Own == _o.GetParent())
									{
										GetCommandQueue().Send(new ItemQueryRequest { Item = _o, Callback = (_b, _pointers) => { 
											if (_b) 
											{
												// The point's state is read again here, after the
												// scout query, rather than reusing the check made
												// before the request.
												if (ErrorCode.Reachable == o.GetNode() || ErrorCode.Adjacent == o.GetNode())
												{
													GetCommandQueue().Send(new BasicRequest { Source = o, Context = new StartEvent() });
													_over = true;
												}
											}
										} });
									}
								}
							});
						}
						break;
				}
			}
			return _over;
		}

		/// <summary>
		/// 根据一条点标签找到一个可以计划的行动点
		/// </summary>
		/// <param name="o">目标点</param>
		/// <returns>返回新的可意向标签</returns>
		protected MapItem FindReservation(Block o)
		{
			// Walks the hits that are actionable and fit the map, and requests keepers whose
			// children contain each hit's footprint. The first callback that confirms ownership
			// dispatches an owner display message and records that hit, and then both loops stop.
			// The method returns null when nothing was recorded, including when EnumerateHits
			// returns null.
			var _ponits = o.EnumerateHits(GetMap(), true);
			MapItem _newpoint = null;
			if (null != _ponits)
			{
				foreach (var item in _ponits.Where(IsActionable).Where(IsOnMap))
				{
					//--已经有确定了,后续不是计算
					if (null != _newpoint)
					{
						break;
					}
					foreach (var __item in ((EntityRegistry<Component2>)((TrackerBase)GetWorld()).Store().Section12()).FindByCategory(ShortcutKey.Keeper).Where(ins => ins.Children().Contains((RequirementNode)item.GetFootprint())))
					{
						//--已经有确定了,后续不是计算
						if (null != _newpoint)
						{
							break;
						}
						GetCommandQueue().Send(new ItemRequest
						{
							Item = __item, Callback = _o =>
							{
								if (EffectTable.Own == _o.GetParent())
								{
									((Dispatcher)GetBus()).Dispatch(new OwnerDisplayHolder { owner = item, displayInfo = new ValidatedActorEvent(_o) });
									_newpoint = item;
								}
							}
						});
					}
				}
			}
			return _newpoint;
		}

		#region 内部函数

		/// <summary>
		/// A template whose IsActive is anything other than true gives long.MinValue. Otherwise the
		/// record's length is used when its GetNode is true, and its parent's total bytes when it
		/// is not.
		/// </summary>
		private long GetLimit(GroupRecord o)
		{
			if (o.IsActive != true)
			{
				return long.MinValue;
			}
			if (node.GetNode())
			{
				return node.GetLength();
			}
			return ((Sessions.MessageBase)node).GetParent().GetTotalBytes();
		}

		/// <summary>
		/// The four map states treated as something a unit can act on; any other state is skipped
		/// by FindReservation.
		/// </summary>
		private static bool IsActionable(MapItem o)
		{
			return ErrorCode.Distant == o.GetNode() || ErrorCode.Reachable == o.GetNode() || ErrorCode.Adjacent == o.GetNode() || ErrorCode.Blocked == o.GetNode();
		}

		private bool IsOnMap(MapItem o)
		{
			return o.CanFitShape(GetMap());
		}

		#endregion

		#endregion
	}
}
