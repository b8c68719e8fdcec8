/*
 * Keeps a set of Anchor references as serialized ids and resolves them on demand through the
 * owning ReportOptions. AttachTo must run first: it sets the owner, then registers the set with
 * its BoneTable and with Section1 as a RequirementNode.
 */
namespace Handlers {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using ProtoBuf;
	using Algorithms;
	using Behaviors;
	using Core;
	using Models;
	using Nodes;
	using Sessions;

	[ProtoContract]
	[ProtoInclude(10017, typeof(PathBuilder))]
	public class ReferenceSet : RequirementNode {
		private ICollection<Anchor> members;
		private uint capacity;
		private uint[] memberIds;

		public override Type GetModelType() {
			return typeof(NodeGroup2);
		}

		public new BoneTable HasModelType() {
			if (((ModelEntity)this).GetOwner() == null) {
				return null;
			}
			return ((ModelEntity)this).GetOwner().Section4();
		}

		internal ReferenceSet() {
		}

		/// <summary>
		/// SetOwner must come before HasModelType, which returns null without an owner.
		/// </summary>
		internal override void AttachTo(ReportOptions options) {
			if (options != null) {
				base.SetOwner(options);
				this.HasModelType().SetHandle(this);
				options.Section1().SetHandle((RequirementNode)this);
			}
		}

		/// <summary>
		/// Resolves MemberIds once under syncLock, checking the cache again inside the lock. Ids
		/// that Section15 cannot find are skipped, so the count can be lower than MemberIds.Length.
		/// The read-only result is cached, so later changes to MemberIds are not seen.
		/// </summary>
		public new ICollection<Anchor> GetOwner() {
			if (this.members == null) {
				lock (this.syncLock) {
					if (this.members == null) {
						int count = (null != this.MemberIds) ? this.MemberIds.Length : 0;
						ItemBuffer<Anchor> found = new ItemBuffer<Anchor>(count);
						for (int i = 0; i < count; i++) {
							Anchor value = ((ModelEntity)this).GetOwner().Section15().Find(this.MemberIds[i]);
							if (null != value) {
								found.Add(value);
							}
						}
						this.members = new ReadOnlyList2<Anchor>(found);
					}
				}
			}
			return this.members;
		}

		[ProtoMember(19), JsonMember(PropertyName = "P19")]
		internal uint[] MemberIds { private get { return memberIds; } set { memberIds = value; } }

		[ProtoMember(20), DefaultValue(0), JsonMember(PropertyName = "P20")]
		public uint Capacity { get { return capacity; } set { capacity = value; } }
	}
}
