/*
 * Holds a serialized quantity node backed by a Component2 entity, with plain accessors for its
 * owner table, child nodes, slots, weight, level and stamp. Attach resolves a duplicate Component2
 * by Depth, sets the context, and registers the unit with the context's Paths and Indexes.
 */
namespace Nodes {
	using System;
	using System.Collections.Generic;
	using ProtoBuf;
	using Algorithms;
	using Archive;
	using Core;
	using Handlers;
	using Models;
	using Sessions;

	[ProtoContract]
	public sealed class Unit : QuantifiedNode {
		private Component2 component;
		private EffectTable owner;
		private QuantifiedNode[] children;
		private ushort slots;
		private float weight;
		private short level;
		private long stamp;

		public new EffectTable GetParent() { return owner; }

		public void SetOwner(EffectTable value) { owner = value; }

		public new QuantifiedNode[] GetKind() { return children; }

		public void SetChildren(QuantifiedNode[] value) { children = value; }

		public new ushort GetNode() { return slots; }

		public void SetSlots(ushort value) { slots = value; }

		public new float GetContainer() { return weight; }

		public void SetWeight(float value) { weight = value; }

		public new short Describe() { return level; }

		public void SetLevel(short value) { level = value; }

		public new long GetValue() { return stamp; }

		public void SetStamp(long value) { stamp = value; }

		/// <summary>
		/// Multiplies weight, slots and the component's Revision as floats and passes the product
		/// to Common2.FloatMath.e before casting to uint. A large Revision loses precision when
		/// converted to float.
		/// </summary>
		public uint ComputeScore() {
			return (uint)Common2.FloatMath.e(this.GetContainer() * this.GetNode() * (float)this.GetBonus().Revision);
		}

		public override string ToString() {
			return base.ToString() + string.Format(Text2.Messages2.aEc(), this.GetParent(), this.GetNode(), this.GetContainer());
		}

		/// <summary>
		/// Caches the entity cast to Component2 on first use; only this class can reset the cache.
		/// </summary>
		public new Component2 GetBonus() {
			if (this.component == null) {
				this.component = (Component2)this.entity;
			}
			return this.component;
		}

		public NjListDescriptor14 GetFootprint() {
			if (((MessageBase)this).GetParent() == null) {
				return null;
			}
			return ((MessageBase)this).GetParent().Paths();
		}

		internal override Type[] GetBindingTypes() { return bindingTypes; }

		internal override ObjectContext.LoadState GetBinding() { return ObjectContext.LoadState.Unknown; }

		/// <summary>
		/// Starts as one shared empty read-only list, which every unit uses until the field is
		/// assigned.
		/// </summary>
		public IEnumerable<CostedNode.CostSummary> bindings = emptyBindings;

		internal Unit() {
		}

		/// <summary>
		/// Returns without attaching when a nonzero Depth has no match in Section12. The context is
		/// set before GetFootprint, which needs it to return the Paths descriptor.
		/// </summary>
		internal override void Attach(ObjectContext context) {
			if (context != null) {
				Component2 knownDuplicate = null;
				if (0u < this.Depth) {
					knownDuplicate = ((EntityRegistry<Component2>)context.Store.Section12()).Find(this.Depth);
					if (null == knownDuplicate) {
						return;
					}
				}

				base.SetParent(context);

				if (0u < this.Depth && context != null) {
					base.SetEntity(knownDuplicate);
				}

				this.GetFootprint().Register(this);
				context.Indexes().Register((QuantifiedNode)this);
			}
		}

		private static readonly IList<CostedNode.CostSummary> emptyBindings = new ReadOnlyList2<CostedNode.CostSummary>(new List<CostedNode.CostSummary>(0));

		private static Type[] bindingTypes = new Type[] { typeof(QuantifiedNode), typeof(Unit) };
	}
}
