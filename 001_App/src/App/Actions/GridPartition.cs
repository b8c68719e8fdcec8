/*
 * Turns the active members of an ObjectContext into grid cells, one per distinct (X, Y)
 * coordinate, and splits them into groups by flooding over neighbouring cells. Build runs once
 * from the constructor. It takes the bounding box of all coordinates and keys each cell by the
 * row-major index from IndexOf. It links the cells where straight runs end or turn, then orders
 * the groups by size. CellAt, CellOf and NearestCell read the resulting cellsByIndex and Cells,
 * and the nested GridCell feeds Manhattan-distance cost terms into the overrides of its base type
 * aJ.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Algorithms;
using AnimationData;
using App.Core;
using Common2;
using Core;
using Game2;
using Logging;

namespace App.Actions
{
    /// <summary>
    /// グリッド上で使用するナビゲーションクラスです。
    /// </summary>
    public class GridPartition : Gw
    {
        /// <summary>
        /// ウェイポイントのリストプロパティです。
        /// </summary>
        public GridCell[] Cells;

        /// <summary>
        /// オブジェクトコンテキストプロパティです。
        /// </summary>
        private ObjectContext context;

        /// <summary>
        /// ウェイポイント辞書プロパティです。
        /// </summary>
        private Dictionary<int, GridCell> cellsByIndex;

        /// <summary>
        /// X 座標の範囲プロパティです。
        /// </summary>
        private IndexRange xRange;

        /// <summary>
        /// Z 座標の範囲プロパティです。
        /// </summary>
        private IndexRange zRange;

        /// <summary>
        /// ナビゲーションクラスのコンストラクタです。
        /// </summary>
        /// <param name="context">オブジェクトコンテキスト</param>
        public GridPartition(ObjectContext context)
        {
            this.context = context;
            // The whole partition is built here, so member changes made to the context after
            // construction are not reflected.
            Build();
        }

        /// <summary>
        /// incidence に対応するウェイポイントを取得します。
        /// </summary>
        /// <param name="index">incidence</param>
        /// <returns>ウェイポイント</returns>
        public GridCell CellAt(int index)
        {
            // Throws KeyNotFoundException for an index that has no cell.
            return cellsByIndex[index];
        }

        /// <summary>
        /// ウェイポイントと incidence が一致するウェイポイントを取得する
        /// </summary>
        /// <param name="cell">ウェイポイント</param>
        /// <returns>ウェイポイント</returns>
        public GridCell CellOf(GridCell cell)
        {
            // Rebuilds the key from the given cell's coordinates, so any cell at the same X and Y
            // resolves to this partition's instance; a key with no cell throws
            // KeyNotFoundException.
            return cellsByIndex[IndexOf(cell.X(), cell.Y(), xRange, zRange)];
        }

        /// <summary>
        /// ウェイポイント一覧から引数の近傍のウェイポイントを返します。
        /// </summary>
        /// <param name="position">現在位置</param>
        /// <returns>近傍のウェイポイント</returns>
        public GridCell NearestCell(ClientConfig position)
        {
            // Linear search by straight-line distance in the X–Z plane, using the cell's Y as Z at
            // height 0; ties keep the earlier cell, and an empty Cells returns null.
            float best = float.MaxValue;
            GridCell nearest = null;
            foreach (GridCell cell in Cells)
            {
                float distance = (position - new ClientConfig(cell.X(), 0.0f, cell.Y())).Magnitude();
                if (distance < best)
                {
                    best = distance;
                    nearest = cell;
                }
            }
            return nearest;
        }

        /// <summary>
        /// ウェイポイントを生成し、連結した領域ごとに分けます。
        /// </summary>
        private void Build()
        {
            // Starting from the extreme int values lets the first member set every bound; members
            // at (2,0), (5,1) and (3,3) give X 2..5 and Z 0..3.
            int minX = int.MaxValue;
            int maxX = int.MinValue;
            int minZ = int.MaxValue;
            int maxZ = int.MinValue;
            ICollection<TertiaryItem> items = context.Rows().GetActiveMembers();
            foreach (TertiaryItem item in items)
            {
                minX = System.Math.Min(minX, item.GetX());
                maxX = System.Math.Max(maxX, item.GetX());
                minZ = System.Math.Min(minZ, item.GetY());
                maxZ = System.Math.Max(maxZ, item.GetY());
            }
            xRange = new IndexRange(minX, maxX);
            zRange = new IndexRange(minZ, maxZ);
            // Members that share a coordinate map to one key, and only the first becomes a cell.
            Dictionary<int, GridCell> remaining = new Dictionary<int, GridCell>();
            foreach (TertiaryItem item in items)
            {
                int index = IndexOf(item.GetX(), item.GetY(), xRange, zRange);
                if (!remaining.ContainsKey(index))
                {
                    GridCell created = new GridCell(index, item.GetX(), item.GetY());
                    remaining.Add(index, created);
                }
            }
            // With no active members the method returns here, leaving cellsByIndex and Cells null.
            if (remaining.Count == 0)
            {
                return;
            }
            // Each test says whether the neighbouring coordinate is inside the bounds and still
            // has a cell in remaining; the bounds check stops a step off the left or right edge
            // from wrapping into the key of the next or previous row.
            Func<GridCell, bool> leftTest = cell => cell.X() - 1 >= xRange.StartIndex && remaining.ContainsKey(IndexOf(cell.X() - 1, cell.Y(), xRange, zRange));
            Func<GridCell, bool> rightTest = cell => cell.X() + 1 <= xRange.EndIndex && remaining.ContainsKey(IndexOf(cell.X() + 1, cell.Y(), xRange, zRange));
            Func<GridCell, bool> upTest = cell => cell.Y() + 1 <= zRange.EndIndex && remaining.ContainsKey(IndexOf(cell.X(), cell.Y() + 1, xRange, zRange));
            Func<GridCell, bool> downTest = cell => cell.Y() - 1 >= zRange.StartIndex && remaining.ContainsKey(IndexOf(cell.X(), cell.Y() - 1, xRange, zRange));
            Action<Dictionary<int, GridCell>, GridCell> flood = null;
            // Adds start to region, then scans outward in each of the four directions along the
            // unbroken run of cells; a scan stops at a gap, or it links and floods from the first
            // cell that ends the run or has a neighbour across the scan direction.
            flood = (region, start) =>
            {
                int startIndex = IndexOf(start.X(), start.Y(), xRange, zRange);
                // Ends the recursion on cells already reached, which happens because links are
                // recorded in both directions.
                if (region.ContainsKey(startIndex))
                {
                    return;
                }
                region.Add(startIndex, start);
                List<int> links = new List<int>();
                for (int x = start.X() - 1; x >= xRange.StartIndex; x--)
                {
                    int index = IndexOf(x, start.Y(), xRange, zRange);
                    if (!remaining.ContainsKey(index))
                    {
                        break;
                    }
                    GridCell cell = remaining[index];
                    // Leftward scan: it takes the first cell with nothing further left or with a
                    // cell above or below, and cells passed over on the way are not added to
                    // region.
                    if (!leftTest(cell) || upTest(cell) || downTest(cell))
                    {
                        links.Add(cell.A());
                        flood(region, cell);
                        break;
                    }
                }
                for (int x = start.X() + 1; x <= xRange.EndIndex; x++)
                {
                    int index = IndexOf(x, start.Y(), xRange, zRange);
                    if (!remaining.ContainsKey(index))
                    {
                        break;
                    }
                    GridCell cell = remaining[index];
                    // With cells only at (0,0) through (3,0), a scan from (0,0) passes (1,0) and
                    // (2,0), whose right neighbours exist, and links (3,0).
                    if (!rightTest(cell) || upTest(cell) || downTest(cell))
                    {
                        links.Add(cell.A());
                        flood(region, cell);
                        break;
                    }
                }
                for (int z = start.Y() - 1; z >= zRange.StartIndex; z--)
                {
                    int index = IndexOf(start.X(), z, xRange, zRange);
                    if (!remaining.ContainsKey(index))
                    {
                        break;
                    }
                    GridCell cell = remaining[index];
                    // The vertical scans mirror the horizontal ones: they stop on a cell with
                    // nothing further along, or with a neighbour to its left or right.
                    if (!downTest(cell) || leftTest(cell) || rightTest(cell))
                    {
                        links.Add(cell.A());
                        flood(region, cell);
                        break;
                    }
                }
                for (int z = start.Y() + 1; z <= zRange.EndIndex; z++)
                {
                    int index = IndexOf(start.X(), z, xRange, zRange);
                    if (!remaining.ContainsKey(index))
                    {
                        break;
                    }
                    GridCell cell = remaining[index];
                    if (!upTest(cell) || leftTest(cell) || rightTest(cell))
                    {
                        links.Add(cell.A());
                        flood(region, cell);
                        break;
                    }
                }
                // links holds the A() value of each cell jumped to, at most one per direction and
                // so at most four, and they are passed to start.A after all scans finish.
                start.A(links.ToArray());
            };
            List<Dictionary<int, GridCell>> regions = new List<Dictionary<int, GridCell>>();
            // Cells passed over inside straight runs never join a group, so they stay in remaining
            // and are picked up by later passes.
            while (remaining.Count > 0)
            {
                Dictionary<int, GridCell> group = new Dictionary<int, GridCell>();
                flood(group, Enumerables.c<KeyValuePair<int, GridCell>>(remaining).Value);
                foreach (KeyValuePair<int, GridCell> entry in group)
                {
                    // Removal waits until the flood ends so that the neighbour tests, which read
                    // remaining, see every cell not yet grouped during the flood.
                    remaining.Remove(entry.Key);
                }
                regions.Add(group);
            }
            // CompareBySize orders groups from fewest to most cells; List.Sort is not stable, so
            // equal-sized groups may come out in any order.
            regions.Sort(CompareBySize);
            cellsByIndex = Enumerables.d<Dictionary<int, GridCell>>(regions);
            Cells = Enumerables.I<GridCell>(cellsByIndex.Values);
        }

        /// <summary>
        /// X Z 座標から incidence を算出します。
        /// </summary>
        /// <param name="x">X 座標</param>
        /// <param name="z">Z 座標</param>
        /// <param name="xBounds">X 座標の範囲</param>
        /// <param name="zBounds">Z 座標の範囲</param>
        /// <returns>incidence</returns>
        private int IndexOf(int x, int z, IndexRange xBounds, IndexRange zBounds)
        {
            // Row-major key with a row width of xBounds.Length() + 1; if Length() returns 3 for X
            // 2..5 and Z starts at 0, then (x 3, z 1) gives 1 * 4 + 1 = 5.
            return (z - zBounds.StartIndex) * (xBounds.Length() + 1) + (x - xBounds.StartIndex);
        }

        /// <summary>
        /// ウェイポイント辞書同士の比較を行います。
        /// 辞書内の要素の数によって大小関係を決定します。
        /// </summary>
        /// <param name="left">比較元の辞書</param>
        /// <param name="right">比較先の辞書</param>
        /// <returns>
        /// 小さい時:-1<br />
        /// 大きい時:1<br />
        /// 等しい時:0
        /// </returns>
        private static int CompareBySize(Dictionary<int, GridCell> left, Dictionary<int, GridCell> right)
        {
            // Only Count is compared, never the contents.
            if (left.Count < right.Count)
            {
                return -1;
            }
            else if (left.Count > right.Count)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// ウェイポイントです。
        /// </summary>
        public class GridCell : aJ
        {
            /// <summary>
            /// X 座標プロパティです。
            /// </summary>
            private int x;

            /// <summary>
            /// Z 座標プロパティです。
            /// </summary>
            private int y;

            /// <summary>
            /// X 座標のゲッターです。
            /// </summary>
            /// <returns>X 座標</returns>
            public int X()
            {
                return x;
            }

            /// <summary>
            /// X 座標のセッターです。
            /// </summary>
            /// <param name="value">X 座標</param>
            private void SetX(int value)
            {
                x = value;
            }

            /// <summary>
            /// Z 座標のゲッターです。
            /// </summary>
            /// <returns>Z 座標</returns>
            public int Y()
            {
                return y;
            }

            /// <summary>
            /// Z 座標のセッターです。
            /// </summary>
            /// <param name="value">Z 座標</param>
            private void SetY(int value)
            {
                y = value;
            }

            /// <summary>
            /// ウェイポイントのコンストラクタです。
            /// </summary>
            /// <param name="index">incidence</param>
            /// <param name="x">X 座標</param>
            /// <param name="y">Z 座標</param>
            public GridCell(int index, int x, int y) : base(index)
            {
                // The index goes to the base constructor, and X and Y stay fixed afterwards since
                // their setters are private.
                SetX(x);
                SetY(y);
            }

            /// <summary>
            /// 指定したウェイポイントまでの上下左右の移動距離をコストとして設定します。
            /// </summary>
            /// <param name="other">ウェイポイント</param>
            public override void UpdateCost(aJ other)
            {
                GridCell cell = other as GridCell;
                // other must be a GridCell, or the as cast yields null and cell.X() throws; B
                // receives the Manhattan distance, so (1,2) to (4,0) gives 3 + 2 = 5.
                B(System.Math.Abs(X() - cell.X()) + System.Math.Abs(Y() - cell.Y()));
            }

            /// <summary>
            /// 推定コストを返却します。
            /// </summary>
            /// <param name="other">ウェイポイント</param>
            /// <returns>推定コスト</returns>
            public override int EstimatedCost(aJ other)
            {
                GridCell cell = other as GridCell;
                // Adds the same Manhattan distance to other.b().
                return other.b() + System.Math.Abs(X() - cell.X()) + System.Math.Abs(Y() - cell.Y());
            }

            /// <summary>
            /// 親ウェイポイントのコストから計算した新しいコストを保持し、
            /// 且つこのウェイポイントの親ウェイポイントを変更します。
            /// </summary>
            /// <param name="other">ウェイポイント</param>
            public override void Relax(aJ other)
            {
                GridCell cell = other as GridCell;
                b(other);
                // b(other) runs first, then base.a receives other.b() plus the Manhattan distance
                // between the two cells.
                base.a(other.b() + System.Math.Abs(X() - cell.X()) + System.Math.Abs(Y() - cell.Y()));
            }
        }
    }
}
