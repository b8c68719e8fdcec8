/*
 * Serialized track made of an index, a start time, a label and a list of entries, each entry
 * holding timing fields and a unit node attached outside serialization. Nodes yields the entries'
 * units and skips broken entries, and EvaluateAt runs ordered checks over those units and the
 * start time to pick an EffectTable value.
 */
using System;
using System.Collections.Generic;
using Algorithms;
using Archive;
using Handlers;
using Nodes;

namespace Game2
{
	public sealed class Track
	{
		/// <summary>
		/// Static, so every Track shares it: once the first broken entry in any track is logged,
		/// later ones are skipped silently.
		/// </summary>
		private static bool invalidEntryLogged = false;
		[Behaviors.JsonMember(PropertyName = "idx", Required = Behaviors.RequiredMode.cO)]
		public readonly int Index;
		[Behaviors.JsonMember(PropertyName = "dt", Required = Behaviors.RequiredMode.cO)]
		public long StartTime = 0L;
		[Behaviors.JsonMember(PropertyName = "lt")]
		public string Label = null;
		public bool Enabled;
		[Behaviors.JsonMember(PropertyName = "it")]
		public List<TrackEntry> Entries = new List<TrackEntry>();

		/// <summary>
		/// Do not use this constructor for anything but serializer.
		/// </summary>
		private Track()
		{
		}

		public Track(int idx)
		{
			Index = idx;
		}

		/// <summary>
		/// Checks run in order and the first match wins, so a time before StartTime returns NA only
		/// after the first node check has passed, and the parent check outranks the cost check.
		/// </summary>
		public EffectTable EvaluateAt(long time)
		{
			if (!Enumerables.A<Unit>(this.Nodes))
				return EffectTable.mw;
			if (time < StartTime)
				return EffectTable.NA;
			if (Enumerables.a<Unit>(this.Nodes, unit => EffectTable.mv == unit.GetParent()))
				return EffectTable.mv;
			if (!Enumerables.a<Unit>(this.Nodes, unit => Enumerables.a<CostedNode.CostSummary>(unit.bindings, summary => summary.IsOverspent())))
				return EffectTable.my;
			return EffectTable.mw;
		}

		public override string ToString()
		{
			return String.Format(Text2.Messages2.Jn(), this.Index, this.StartTime, this.Label, this.Entries.Count);
		}

		[Behaviors.JsonMember(Ignore = true)]
		public IEnumerable<Unit> Nodes
		{
			get
			{
				foreach (TrackEntry entry in Entries)
				{
					if (null == entry || (null == entry.Node))
					{
						if (!invalidEntryLogged)
						{
							invalidEntryLogged = true;
							Log.Error(Text2.Messages2.vb(), Text2.Messages2.vC(), this, (entry == null ? Text2.Messages2.De() : Logging.ObjectText.A(entry)));
						}
						continue;
					}
					yield return entry.Node;
				}
			}
		}

		private Unit node;

		public Unit GetNode()
		{
			return this.node;
		}

		public void SetNode(Unit value)
		{
			this.node = value;
		}

		public class TrackEntry
		{
			[Behaviors.JsonMember(PropertyName = "df", Required = Behaviors.RequiredMode.cO)]
			public uint Delay;

			/// <summary>
			/// DefaultValue does not set the field itself, so the initializer must match it.
			/// </summary>
			[Behaviors.JsonMember(PropertyName = "cn")]
			[System.ComponentModel.DefaultValue(1)]
			public ushort Count = 1;

			[Behaviors.JsonMember(PropertyName = "sh")]
			[System.ComponentModel.DefaultValue(1.0f)]
			public float Scale = 1.0f;

			[Behaviors.JsonMember(Ignore = true)]
			public Unit Node;
		}
	}
}
