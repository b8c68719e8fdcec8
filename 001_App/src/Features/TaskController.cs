/*
 * Keeps one plan per template and runs the plans. A start signal subscribes it to four
 * record-event keys and replays all existing segments. A tick signal unsubscribes those keys.
 * Styled-element events route the record by its kind: pending records are started, active records
 * get plans for templates not yet labelled, and finished records are started again and lose their
 * labelled plans.
 */
namespace Features
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Logging;
	using Commands;
	using Core;
	using Configuration;
	using App.Threading;
	using Algorithms;
	using App.Actions;
	using App.Scenery;
	using Handlers;
	using Nodes;
	using Archive;
	using Sessions;

	public sealed class TaskController : ViewMediator<TaskController>
	{
		#region 私有成员

		/// <summary>
		/// 计划列表
		/// </summary>
		readonly Dictionary<GroupRecord, TaskBase> plans = new Dictionary<GroupRecord, TaskBase>();

		#endregion

		#region 构造

		public TaskController()
		{
		}

		#endregion

		#region 重写

		public override void Activate()
		{
			((Context<TaskController>)this).GetContext().Attach(this, new[] { EventKey<StartSignal>.Key, EventKey<TickSignal>.Key });
		}

		/// <summary>
		/// The start signal subscribes to record events and replays existing records. The tick
		/// signal unsubscribes the same keys again. Any other message only reruns plans.
		/// </summary>
		public override void HandleMessage(IMessage o)
		{
			if (EventKey<StartSignal>.Key == ((IMessage)o).GetKey())
			{
				((Context<TaskController>)this).GetContext().Attach(this, new[]
				          {
				          	EventKey<ElementStyled>.Key,
				          	EventKey<TypesAdded>.Key,
				          	EventKey<TypesRemoved>.Key,
				          	EventKey<StyleApplied>.Key
				          });
				// Records that existed before the start signal are handled as if each had just
				// been styled, so they also get plans.
				foreach (var item in ((TrackerBase)GetName()).Context().Segments())
				{
					HandleRecord(item);
				}
			}
			else if (EventKey<TickSignal>.Key == ((IMessage)o).GetKey())
			{
				((Context<TaskController>)this).GetContext().Unregister(EventKey<ElementStyled>.Key, this);
				((Context<TaskController>)this).GetContext().Unregister(EventKey<TypesAdded>.Key, this);
				((Context<TaskController>)this).GetContext().Unregister(EventKey<TypesRemoved>.Key, this);
				((Context<TaskController>)this).GetContext().Unregister(EventKey<StyleApplied>.Key, this);
			}
			else if (EventKey<ElementStyled>.Key == ((IMessage)o).GetKey())
			{
				var _o = (ElementStyled)o;
				HandleRecord(_o.Element);
			}
			else
			{
				RunPlans();
			}
		}

		#endregion

		#region xx

		void HandleRecord(TimedRecord o)
		{
			switch (o.GetKind())
			{
				// A pending record gets a start request and no plans yet.
				case Quality.Pending:
					StartRecord(o);
					break;
				case Quality.Active:
					CreatePlans(o);
					break;
				case Quality.Finished:
					//--删除本条相关的计划
					((Context<TaskController>)this).GetTransform().Send(new BasicRequest { Context = new StartEvent(), Source = o });
					//--移除已存在的计划
					foreach (var _atomCapId in o.GetLabelSet())
					{
						// Matches by Id, removing the first plan whose template has each label;
						// for example, labels {7} with plans for Id 7 and Id 9 removes only the Id
						// 7 plan.
						var _tryfind = plans.Keys.FirstOrDefault(ins => ins.Id == _atomCapId);
						if (null != _tryfind)
						{
							plans.Remove(_tryfind);
						}
					}
					break;
				// Idle records are left alone.
				case Quality.Idle:
					break;
			}
		}

		void StartRecord(TimedRecord o)
		{
			((Context<TaskController>)this).GetTransform().Send(new BasicRequest { Context = new StartEvent(), Source = o });
		}

		/// <summary>
		/// 为尚未计划的模板创建计划
		/// </summary>
		void CreatePlans(TimedRecord o)
		{
			// Limits 55, 174 and 75 create a SpreadTask, 82 a ChainTask and 132 a FillTask. A
			// template with any other limit gets no plan and is checked again on every later
			// active event.
			foreach (var _item in GetPendingTemplates(o).Where(IsUnplanned))
			{
				switch (((Query)_item).Limit)
				{
					case 55:
					case 174:
						plans.Add(_item, new SpreadTask(_item, o, this));
						break;
					case 75:
						plans.Add(_item, new SpreadTask(_item, o, this));
						break;
					case 82:
						plans.Add(_item, new ChainTask(_item, o, this));
						break;
					case 132:
						plans.Add(_item, new FillTask(_item, o, this));
						break;
				}
			}
			// Runs every plan, not only the ones just created.
			RunPlans();
		}

		/// <summary>
		/// 运行现有的计划
		/// </summary>
		void RunPlans()
		{
			// All plans run before any completion check. Removal uses a ToList snapshot because
			// removing entries while enumerating the dictionary would throw.
			foreach (var _item in plans.Values)
			{
				_item.Execute();
			}
			//--移除已完成的计划
			foreach (var _keys in plans.ToList())
			{
				if (_keys.Value.IsComplete())
				{
					plans.Remove(_keys.Key);
				}
			}
		}

		/// <summary>
		/// 返回尚未完成的计划模板
		/// </summary>
		IEnumerable<GroupRecord> GetPendingTemplates(TimedRecord o)
		{
			// Templates whose ids are already in the label set are finished, as in
			// TaskBase.IsComplete, so they are never planned again.
			return o.GetContainer().Materials().Where(ins => !o.GetLabelSet().Contains(ins.Id));
		}

		bool IsUnplanned(GroupRecord o)
		{
			return !plans.ContainsKey(o);
		}

		#endregion
	}
}
