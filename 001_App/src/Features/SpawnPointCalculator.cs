/*
 * Turns a placement's outline into spawn records for a list of parent links. It parses the node
 * label as an SVG path and takes the bounding box of the points. From the box's midpoint it builds
 * one SpriteRecord per link, each a further step of the configured spacing. Each record shares the
 * sprite name and gets a formatted path from the link's offset and parent display name.
 */
using System.Collections.Generic;
using App.Core;
using Common2;
using Game2;
using Handlers;
using Nodes;

namespace Features
{
	public sealed class SpawnPointCalculator
	{
		private readonly string spriteName;
		private readonly ClientConfig spacing;

		public SpawnPointCalculator(string spriteName, ClientConfig spacing)
		{
			this.spriteName = spriteName;
			this.spacing = spacing;
		}

		public SpriteRecord[] CalculatePoints(Placement placement, IList<MappedEntry.ParentLink> links)
		{
			// The node label is the SVG path source; its points supply both axes of the bounding
			// box.
			ICollection<ClientConfig> points = PathBuilder.BuildPath(SvgPathParser.ParsePath(placement.GetNode().Label));
			// The bounds start at the opposite extremes, so the first point sets both the minimum
			// and the maximum; if the path has no points they are never replaced.
			float minX = float.MaxValue;
			float maxX = float.MinValue;
			float minY = float.MaxValue;
			float maxY = float.MinValue;
			foreach (ClientConfig point in points)
			{
				bool aboveMaxX = point.A() > maxX;
				if (aboveMaxX)
				{
					maxX = point.A();
				}
				bool belowMinX = point.A() < minX;
				if (belowMinX)
				{
					minX = point.A();
				}
				bool aboveMaxY = point.B() > maxY;
				if (aboveMaxY)
				{
					maxY = point.B();
				}
				bool belowMinY = point.B() < minY;
				if (belowMinY)
				{
					minY = point.B();
				}
			}
			// The path's second coordinate goes into the third component of the centre, and the
			// middle component is fixed at 0.
			ClientConfig center = new ClientConfig(minX + FloatMath.A(maxX - minX) * 0.5f, 0f, minY + FloatMath.A(maxY - minY) * 0.5f);
			// One record per link; an empty link list returns an empty array.
			SpriteRecord[] array = new SpriteRecord[links.Count];
			for (int i = 0; i < links.Count; i++)
			{
				array[i] = new SpriteRecord
				{
					Sprite = center + this.spacing * (float)i,
					SpriteName = this.spriteName,
					SpritePath = string.Format(Text2.Messages2.hr(), links[i].Offset, links[i].Parent.DisplayName)
				};
			}
			return array;
		}
	}
}
