/*
 * Stores StatisticsRecord entries keyed by ValueRange and keeps their values within each range's
 * bounds. Allocate and SetHandle add to a record through Grow, which caps at the range's Upper,
 * raises the bonus to a new high value and adds the applied amount to the priority; the two Shrink
 * overloads take value away. After Allocate or either Shrink, RefreshDependents recomputes a
 * percentage for every range whose Parent or Next is the changed range, creating a record for a
 * range that has none. valueLock guards the value arithmetic.
 */
namespace Handlers
{
	using Algorithms;
	using Core;
	using Sessions;
	using Nodes;
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;

	public class PageCache : EntityStoreBase<StatisticsRecord>, IEntityContainer, IResourceInfo
	{
		private readonly object valueLock = new object();

		internal PageCache(ObjectContext o) : base(o, 3u)
		{
		}

		protected internal override StatisticsRecord SetHandle(StatisticsRecord o)
		{
			StatisticsRecord record;
			StatisticsRecord result;
			lock (this.syncLock)
			{
				record = base.SetHandle(o);
				// When the base store keeps a different record than the one passed in, the
				// incoming record's value is added to the kept record.
				if (o.Index != record.Index)
				{
					this.Grow(record, o.Describe());
				}
				result = record;
			}
			return result;
		}

		internal long GetSize(ValueRange o, bool p)
		{
			long result = 0L;
			StatisticsRecord record = base.GetByKey(o);
			// No record for the range gives 0.
			if (null != record)
			{
				result = record.Describe();
			}
			return result;
		}

		public long SetHandle(ValueRange o)
		{
			return this.GetSize(o, false);
		}

		public long Store(uint o)
		{
			ValueRange range = ((ItemWrapper<ObjectContext>)this).GetItem().Store.Section2().Find(o);
			return this.GetSize(range, false);
		}

		public StatisticsRecord Allocate(ValueRange o, long p)
		{
			if (0L > p)
			{
				throw new ArgumentException(Text2.Messages2.abA());
			}
			StatisticsRecord record = ((ItemWrapper<ObjectContext>)this).GetItem().GetOrCreate<StatisticsRecord>(o);
			this.Grow(record, p);
			this.RefreshDependents(o);
			return record;
		}

		private void Grow(StatisticsRecord o, long p)
		{
			ValueRange range = o.GetKind();
			long num = p;
			lock (this.valueLock)
			{
				// Example: value 80, Upper 100, p 50 gives num 20, so the value becomes 100 and
				// priority grows by 20, not 50.
				if (o.Describe() + p > range.Upper)
				{
					num = range.Upper - o.Describe();
				}
				o.SetValue(o.Describe() + num);
				if (o.Describe() > o.ReadDuration())
				{
					o.SetBonus(o.Describe());
				}
				o.SetPriority(o.ReadPriority() + num);
			}
		}

		public void Shrink(ValueRange o, long p)
		{
			if (0L > p)
			{
				throw new ArgumentException(Text2.Messages2.aba());
			}
			ICollection<StatisticsRecord> collection = base.GetGroupByKey(o, false);
			StatisticsRecord first = null;
			lock (this.valueLock)
			{
				foreach (StatisticsRecord current in collection)
				{
					if (null == first)
					{
						first = current;
					}
					// Records are drained in group order: values 30 and 10 with p 50 both drop to
					// 0, their weights grow by 30 and 10, and 10 is carried forward.
					long num = Math.Min(p, current.Describe());
					p -= num;
					current.SetValue(current.Describe() - num);
					current.SetWeight(current.ReadWeight() + num);
				}
				// The remainder is taken from the first record only, without touching its weight,
				// and bounded so its value does not go below the range's Lower.
				if (0L < p && null != first)
				{
					long num2 = p;
					if (first.Describe() - p < o.Lower)
					{
						num2 = first.Describe() - o.Lower;
					}
					first.SetValue(first.Describe() - num2);
				}
			}
			this.RefreshDependents(o);
		}

		public void Shrink(StatisticsRecord o, long p)
		{
			lock (this.valueLock)
			{
				// p is subtracted directly, with no check against the range's bounds.
				o.SetValue(o.Describe() - p);
			}
			this.RefreshDependents(o.GetKind());
		}

		private void RefreshDependents(ValueRange o)
		{
			IEnumerable<ValueRange> dependents = Enumerables.Where(((ItemWrapper<ObjectContext>)this).GetItem().Store.Section2().GetItem(), (ValueRange range) => o.Equals(range.Parent()) || o.Equals(range.Next()));
			foreach (ValueRange current in dependents)
			{
				ICollection<StatisticsRecord> collection = base.GetGroupByKey(current, false);
				bool flag = collection != null && 0 < collection.Count;
				if (flag)
				{
					foreach (StatisticsRecord current2 in collection)
					{
						this.UpdatePercentage(current2);
					}
				}
				else
				{
					StatisticsRecord o2 = ((ItemWrapper<ObjectContext>)this).GetItem().Create<StatisticsRecord>(current);
					this.UpdatePercentage(o2);
				}
			}
		}

		private void UpdatePercentage(StatisticsRecord o)
		{
			ICollection<StatisticsRecord> collection = this.GetActiveMembers();
			lock (this.valueLock)
			{
				// Example: records under o's Next range sum to 120 and those under its Parent sum
				// to 30, so 30 / 120 * 100 gives 25; the result is truncated and capped at 100,
				// and a zero total gives 100.
				long total = Enumerables.Sum(Enumerables.Where(collection, (StatisticsRecord record) => o.GetKind().Next().Equals(record.GetKind())), (StatisticsRecord record) => record.Describe());
				long num = 100L;
				if (0L < total)
				{
					long reached = Enumerables.Sum(Enumerables.Where(collection, (StatisticsRecord record) => o.GetKind().Parent().Equals(record.GetKind())), (StatisticsRecord record) => record.Describe());
					num = Math.Min(100L, (long)((double)reached / (double)total * 100.0));
				}
				o.SetValue(num);
				if (num > o.ReadDuration())
				{
					o.SetBonus(num);
				}
			}
		}

		[SpecialName]
		public override ObjectContext.LoadState GetLocation()
		{
			return ObjectContext.LoadState.Loaded;
		}

		[SpecialName]
		public override Type GetType()
		{
			return typeof(StatisticsRecord);
		}

		[SpecialName]
		public override Type GetKind()
		{
			return typeof(List<StatisticsRecord>);
		}
	}
}
