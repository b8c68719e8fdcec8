/*
 * Path over grid cells where each step between neighbours weighs the summed absolute differences
 * of their X() and Y(); a fraction of the total weight maps back to a cell index.
 */
using System;

namespace Game2
{
    public class WeightedPath
    {
    	
        private int[] segmentLengths;
        private App.Actions.GridPartition.GridCell[] pathPoints;
		private int totalLength;
		
        public App.Actions.GridPartition.GridCell[] GetPoints()
		{
			return this.pathPoints;
		}
		
        private void SetPoints(App.Actions.GridPartition.GridCell[] value)
		{
			this.pathPoints = value;
		}
		
        public int GetTotalLength()
		{
			return this.totalLength;
		}
		
        private void SetTotalLength(int value)
		{
			this.totalLength = value;
		}
		
        public WeightedPath(App.Actions.GridPartition.GridCell[] points)
        {
            this.SetPoints(points);
            // Needs at least one point: with an empty array the size here is -1 and the allocation
            // throws.
            this.segmentLengths = new int[points.Length - 1];
            for(int i = 0; i<points.Length-1; ++i)
            {
                int dist = Math.Abs(points[i].X() - points[i + 1].X()) + Math.Abs(points[i].Y() - points[i + 1].Y());
                SetTotalLength(GetTotalLength() + dist);
                this.segmentLengths[i] = dist;
            }                
        }
        
        public App.Actions.GridPartition.GridCell PointAt(float index)
        {
            return GetPoints()[this.IndexAt(index)];
        }

        /// <summary>
        /// Example: cells whose X() and Y() are (0,0),(3,0),(3,1) give segments [3,1] and a total
        /// of 4. A fraction of 0.5 scales to 2 and picks index 0, and 0.8 scales to 3.2 and picks
        /// 1. A fraction of 1.0 scales to 4, passes every segment and returns the last index, 2.
        /// </summary>
        private int IndexAt(float index)
        {
            float clampIndex = Math.Min(Math.Max(index, 0.0F), 1.0F);
            float pointIndex = clampIndex * GetTotalLength();
            int idx = 0;
            for (int i = 0; i < segmentLengths.Length; ++i)
            {
                if (pointIndex < idx + segmentLengths[i])
                    return i;
                else
                    idx += segmentLengths[i];
            }
            return GetPoints().Length - 1;
        }
        
        /// <summary>
        /// Scans from the mapped index to the end and returns false at the first cell the predicate
        /// rejects; the predicate compares X() and Y() only.
        /// </summary>
        public bool ContainsFrom(float index, App.Actions.GridPartition.GridCell[] points)
        {
            int idx = this.IndexAt(index);
            for (int i = idx; i < GetPoints().Length; ++i)
            {
				var v = GetPoints()[i];
                if (!Algorithms.Enumerables.a<App.Actions.GridPartition.GridCell>(points, (c) => c.X() == v.X() && c.Y() == v.Y()))
                    return false;
            }
            return true;
        }
    }
}
