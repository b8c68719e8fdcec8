/*
 * Turns parsed SVG path commands into a list of points. As a ReferenceSet subtype, it also
 * registers itself with a LightTable as well as with the tables its base types use.
 */
namespace Nodes {
	using System;
	using System.Collections.Generic;
	using ProtoBuf;
	using App.Core;
	using AnimationData;
	using Core;
	using Handlers;
	using Models;
	using Sessions;

	[ProtoContract]
	public sealed class PathBuilder : ReferenceSet {
		/// <summary>
		/// Each point is built from command.X, 0 and command.Y. MoveTo adds that point as given.
		/// HorizontalLine and VerticalLine add it to the last point with the + operator, starting
		/// from Zero when the list is empty. LineTo and ClosePath add no point.
		/// </summary>
		public static ICollection<Common2.ClientConfig> BuildPath(IEnumerable<SvgPathParser.PathCommandData> commands) {
			var points = new List<Common2.ClientConfig>();
			// Returns the last point added, or Zero while the list is empty.
			Func<Common2.ClientConfig> nextPoint = () => {
				if (0 > points.Count - 1) {
					return Common2.ClientConfig.Zero;
				}
				return points[points.Count - 1];
			};

			foreach (SvgPathParser.PathCommandData command in commands) {
				switch (command.Kind) {
					case SvgPathParser.PathCommandKind.MoveTo:
						points.Add(new Common2.ClientConfig(command.X, 0f, command.Y));
						break;
					case SvgPathParser.PathCommandKind.HorizontalLine:
						points.Add(nextPoint() + new Common2.ClientConfig(command.X, 0f, command.Y));
						break;
					case SvgPathParser.PathCommandKind.VerticalLine:
						points.Add(nextPoint() + new Common2.ClientConfig(command.X, 0f, command.Y));
						break;
					case SvgPathParser.PathCommandKind.LineTo:
						break;
					case SvgPathParser.PathCommandKind.ClosePath:
						break;
				}
			}
			return points;
		}

		public override Type GetModelType() {
			return typeof(SecondaryItem);
		}

		public new LightTable HasModelType() {
			if (((ModelEntity)this).GetOwner() == null) {
				return null;
			}
			return ((ModelEntity)this).GetOwner().Section14();
		}

		internal PathBuilder() {
		}

		/// <summary>
		/// Does not call base.AttachTo. It sets the owner itself, then registers with Section14,
		/// Section4 and Section1; the owner comes first because HasModelType reads it.
		/// </summary>
		internal override void AttachTo(ReportOptions options) {
			if (options != null) {
				base.SetOwner(options);
				this.HasModelType().SetHandle(this);
				options.Section4().SetHandle((ReferenceSet)this);
				options.Section1().SetHandle((RequirementNode)this);
			}
		}
	}
}
