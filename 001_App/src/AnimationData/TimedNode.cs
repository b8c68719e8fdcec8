/*
 * Holds a serialized timed node that belongs to a SceneNode (its entity) and may name a parent
 * TimedNode by ParentId. Its timing and ordering values are protobuf and JSON members. Each public
 * setter stores a value and, once the node is attached to an ObjectContext, raises an Attached
 * change with the binding types and a key for that field. Attach must run before anything that
 * reads the context: it resolves a duplicate SceneNode by Depth, sets the context, and registers
 * the node. FractionAt and SetValue turn a time into a ramp fraction, while BuildItemMap and
 * FindOwner walk the path-node tree collecting each node's items.
 */
namespace AnimationData {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using ProtoBuf;
	using Algorithms;
	using Behaviors;
	using Core;
	using Handlers;
	using Models;
	using Nodes;
	using Sessions;

	[ProtoContract]
	public sealed class TimedNode : MapItem {
		/// <summary>
		/// Cache for GetKind, filled from the entity on the first call.
		/// </summary>
		private SceneNode kind;
		/// <summary>
		/// The initializers of endTime2 and parentEndTime match their DefaultValue of
		/// long.MinValue. protobuf-net skips writing values equal to DefaultValue and keeps the
		/// initializer when a field is absent, so the two must stay equal. Left at long.MinValue,
		/// FractionAt and SetValue return 1 for every t.
		/// </summary>
		private long endTime2 = -9223372036854775808L;
		private long startTime;
		private long parentStartTime;
		private long parentEndTime = -9223372036854775808L;
		private long clipOffset;
		private long phase;
		private long priority;
		private uint flags;
		private uint layer;
		private uint order;
		private uint index3;
		private long revision;
		private uint group;
		private uint parentId;

		/// <summary>
		/// Uses the node's own SceneNode when ParentId resolves no parent TimedNode. Otherwise it
		/// returns the parent's own SceneNode, looking up only one level.
		/// </summary>
		public new SceneNode GetParent() {
			if (this.GetEndTime() == null) {
				return this.GetKind();
			}
			return this.GetEndTime().GetKind();
		}

		/// <summary>
		/// Ramps linearly over a window of Opacity2 times 1e7 that ends at EndTime2. StartTime
		/// cancels out, so the result is (t - (EndTime2 - delta)) / delta. Example: Opacity2 0.5
		/// gives delta 5,000,000; with EndTime2 20,000,000 and t 17,500,000, win is 2,500,000 and
		/// the result is 0.5. A t before the window gives a negative result. A t at or after
		/// EndTime2, or an Opacity2 that is not positive, gives 1.
		/// </summary>
		public new float FractionAt(long t) {
			if (0f < this.GetParent().Opacity2 && this.Describe() > t) {
				var delta = (long)(this.GetParent().Opacity2 * 1e7f);
				var win = t - this.HasConnection() + (this.HasConnection() + delta - this.Describe());
				var out_ = win / (float)delta;
				return out_;
			}

			return 1f;
		}

		/// <summary>
		/// Same ramp as FractionAt, but the window length comes from the own SceneNode's Offset and
		/// ends at ParentEndTime. ParentStartTime cancels out the same way.
		/// </summary>
		public new float SetValue(long t) {
			if (0f < this.GetKind().Offset && this.GetParentEndTime() > t) {
				var delta = (long)(this.GetKind().Offset * 1e7f);
				var win = t - this.GetFootprint() + (this.GetFootprint() + delta - this.GetParentEndTime());
				var out_ = win / (float)delta;
				return out_;
			}

			return 1f;
		}

		/// <summary>
		/// Maps this node and, recursively, every node beneath it to the items its SceneNode gives
		/// for the family key current. Dictionary.Add throws ArgumentException if a node is reached
		/// twice, so the path nodes must form a tree.
		/// </summary>
		public IDictionary<TimedNode, IList<Component2>> BuildItemMap(ShortcutKey current) {
			var ret = new Dictionary<TimedNode, IList<Component2>> {
				{ this, this.GetKind().GetItemsForFamily(current) }
			};

			CollectItems(this, ret, current);
			return ret;
		}

		private void CollectItems(TimedNode root, IDictionary<TimedNode, IList<Component2>> nodes, ShortcutKey current) {
			// Depth-first: each child is added before its own children are visited.
			foreach (TimedNode i in Enumerables.B<TimedNode>((System.Collections.IEnumerable)root.GetPathNodes())) {
				nodes.Add(i, i.GetKind().GetItemsForFamily(current));
				CollectItems(i, nodes, current);
			}
		}

		/// <summary>
		/// Searches only the items of ptype's own Category. It returns the Key of the entry that
		/// Enumerables.b selects with a test for whether the entry's list contains ptype.
		/// </summary>
		public TimedNode FindOwner(Component2 ptype) {
			var items = BuildItemMap(ptype.Category);
			return Enumerables.b(items, i => i.Value.Contains(ptype)).Key;
		}

		/// <summary>
		/// TimedNode alone can reset this private cache, so after the first call a later entity
		/// swap does not change the result.
		/// </summary>
		public new SceneNode GetKind() {
			if (this.kind == null) {
				this.kind = (SceneNode)this.entity;
			}
			return this.kind;
		}

		/// <summary>
		/// Null until Attach has set the context.
		/// </summary>
		public new NDListDescriptor53 GetNode() {
			if (((MessageBase)this).GetParent() == null) {
				return null;
			}
			return ((MessageBase)this).GetParent().Layers();
		}

		internal override Type[] GetBindingTypes() { return bindingTypes; }

		internal override ObjectContext.LoadState GetBinding() { return ObjectContext.LoadState.Stale; }

		internal TimedNode() {
		}

		/// <summary>
		/// A nonzero Depth names a SceneNode in Section22. If none is found, the method returns
		/// before setting the context, and the node stays unattached and unregistered. The context
		/// is set before registration because GetNode reads it, and the found SceneNode replaces
		/// the entity.
		/// </summary>
		internal override void Attach(ObjectContext context) {
			if (context != null) {
				SceneNode knownDuplicate = null;
				if (0u < this.Depth) {
					knownDuplicate = context.Store.Section22().Find(this.Depth);
					if (null == knownDuplicate) {
						return;
					}
				}

				base.SetParent(context);

				if (0u < this.Depth && context != null) {
					base.SetEntity(knownDuplicate);
				}

				this.GetNode().Register(this);
				context.Labels().Register((MapItem)this);
				context.Indexes().Register((QuantifiedNode)this);
			}
		}

		[ProtoMember(60), DefaultValue(-9223372036854775808L), JsonMember(PropertyName = "P60")]
		internal long EndTime2 { get { return endTime2; } set { endTime2 = value; } }

		public new long Describe() { return EndTime2; }

		/// <summary>
		/// This setter and every setter below assign first and notify only when attached, so values
		/// loaded before Attach raise no changes.
		/// </summary>
		public new void SetBonus(long t) {
			EndTime2 = t;
			if (((MessageBase)this).GetParent() != null) {
				((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.KN, t);
			}
		}

		[ProtoMember(67), DefaultValue(0), JsonMember(PropertyName = "P67")]
		internal long StartTime { get { return startTime; } set { startTime = value; } }

		public new long HasConnection() { return StartTime; }

		public new void SetDuration(long t) {
			StartTime = t;
			if (((MessageBase)this).GetParent() != null) {
				((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.Kp, t);
			}
		}

		[ProtoMember(69), DefaultValue(0), JsonMember(PropertyName = "P69")]
		internal long ParentStartTime { get { return parentStartTime; } set { parentStartTime = value; } }

		public new long GetFootprint() { return ParentStartTime; }

		public new void SetDelay(long t) {
			ParentStartTime = t;
			if (((MessageBase)this).GetParent() != null) {
				((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.KQ, t);
			}
		}

		[ProtoMember(72), DefaultValue(-9223372036854775808L), JsonMember(PropertyName = "P72")]
		internal long ParentEndTime { get { return parentEndTime; } set { parentEndTime = value; } }

		public long GetParentEndTime() { return ParentEndTime; }

		public new void SetCooldown(long t) {
			ParentEndTime = t;
			if (((MessageBase)this).GetParent() != null) {
				((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.KR, t);
			}
		}

		[ProtoMember(76), DefaultValue(0), JsonMember(PropertyName = "P76")]
		internal long ClipOffset { get { return clipOffset; } set { clipOffset = value; } }

		public long GetClipOffset() { return ClipOffset; }

		public new void SetProgress(long t) {
			ClipOffset = t;
			if (((MessageBase)this).GetParent() != null) {
				((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.KT, t);
			}
		}

		[ProtoMember(78), DefaultValue(0), JsonMember(PropertyName = "P78")]
		internal long Phase { get { return phase; } set { phase = value; } }

		public long GetPhase() { return Phase; }

		public new void SetHealth(long t) {
			Phase = t;
			if (((MessageBase)this).GetParent() != null) {
				((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.Kt, t);
			}
		}

		[ProtoMember(82), DefaultValue(0), JsonMember(PropertyName = "P82")]
		internal long Priority { get { return priority; } set { priority = value; } }

		public long GetPriority() { return Priority; }

		public new void SetEndTime(long t) {
			Priority = t;
			if (((MessageBase)this).GetParent() != null) {
				((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.Ku, t);
			}
		}

		[ProtoMember(98), DefaultValue(0), JsonMember(PropertyName = "P98")]
		internal uint Flags { get { return flags; } set { flags = value; } }

		public uint GetFlags() { return Flags; }

		public new void SetRotation(uint t) {
			Flags = t;
			if (((MessageBase)this).GetParent() != null) {
				((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.ka, t);
			}
		}

		[ProtoMember(133), DefaultValue(0), JsonMember(PropertyName = "P133")]
		internal uint Layer { get { return layer; } set { layer = value; } }

		public uint GetLayer() { return Layer; }

		public new void SetTier(uint t) {
			Layer = t;
			if (((MessageBase)this).GetParent() != null) {
				((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.ko, t);
			}
		}

		[ProtoMember(139), DefaultValue(0), JsonMember(PropertyName = "P139")]
		internal uint Order { get { return order; } set { order = value; } }

		public uint GetOrder() { return Order; }

		public new void SetSlot(uint t) {
			Order = t;
			if (((MessageBase)this).GetParent() != null) {
				((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.kq, t);
			}
		}

		[ProtoMember(142), DefaultValue(0), JsonMember(PropertyName = "P142")]
		internal uint Index3 { get { return index3; } set { index3 = value; } }

		public uint GetIndex() { return Index3; }

		public new void SetStage(uint t) {
			Index3 = t;
			if (((MessageBase)this).GetParent() != null) {
				((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.kS, t);
			}
		}

		[ProtoMember(167), DefaultValue(0), JsonMember(PropertyName = "P167")]
		internal long Revision { get { return revision; } set { revision = value; } }

		public long GetRevision() { return Revision; }

		public new void SetCost(long t) {
			Revision = t;
			if (((MessageBase)this).GetParent() != null) {
				((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.kz, t);
			}
		}

		[ProtoMember(169), DefaultValue(0), JsonMember(PropertyName = "P169")]
		internal uint Group { get { return group; } set { group = value; } }

		public uint GetGroup() { return Group; }

		public void SetGroup(uint t) {
			Group = t;
			if (((MessageBase)this).GetParent() != null) {
				((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.La, t);
			}
		}

		/// <summary>
		/// ParentId 0 means no parent. A nonzero ParentId needs the node to be attached, because
		/// the context's Layers are dereferenced. Returns null when the id is not in Layers.
		/// </summary>
		public new TimedNode GetEndTime() {
			if (0u < ParentId && ((MessageBase)this).GetParent().Layers().Store(ParentId)) {
				return ((MessageBase)this).GetParent().Layers().Lookup(ParentId);
			}
			return null;
		}

		/// <summary>
		/// Stores only the parent's Index, which GetEndTime resolves again on each call. The change
		/// is raised with a null value.
		/// </summary>
		public void SetParent(TimedNode value) {
			ParentId = (null != value) ? value.Index : 0u;
			if (((MessageBase)this).GetParent() != null) {
				((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.jP, null);
			}
		}

		[ProtoMember(189), DefaultValue(0), JsonMember(PropertyName = "P189")]
		internal uint ParentId { get { return parentId; } set { parentId = value; } }

		/// <summary>
		/// Types passed with every change notification and returned by GetBindingTypes.
		/// </summary>
		private static Type[] bindingTypes = new Type[] { typeof(MapItem), typeof(QuantifiedNode), typeof(TimedNode) };
	}
}
