/*
 * Builds Unity GameObjects that hold flat, half-transparent quad meshes over a ground-plane area
 * and parents each one under a single shared root object, naming it with a running counter. Three
 * methods take a set of points and use their bounding box in the A() and B() components.
 * CreateRegionMesh takes explicit start and end corners instead. The grid builders walk rows and
 * then columns, cutting cells at tile boundaries derived from origin and tileSize. They send each
 * cell's four ground corners through the inverse of UnityConfig.IsometricTransform and
 * UnityConversionHelper.CommonToUnity, and give the cell two triangles, half-alpha white vertex
 * colours and UVs squeezed into a band of the texture. CreateFrameMesh instead builds a nine-slice
 * ring with its centre left open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Life.Unity.Utility;
using Life.Unity.Application;
using Common2;
using Text2;
using App.Threading;
namespace Game2
{
    // Provides helper methods for making mesh objects.
    public static class MeshFactory
    {
        /// <summary>
        /// Shared parent for every object built here. It is created once, when the class is first
        /// touched, so all generated meshes appear under one node in the scene hierarchy.
        /// </summary>
        private static readonly GameObject rootObject = new GameObject(Messages2.Jq());
        /// <summary>
        /// Shared by all four builders and pre-incremented before each use, so the first object's
        /// formatted name gets 1 and every later object gets the next number.
        /// </summary>
        private static int meshCounter = 0;

        /// <summary>
        /// Covers the bounding box of points with one quad per cell, walking rows by tile height
        /// and columns by segments that end at tile boundaries. With no points the bounds stay
        /// inverted, the row loop never runs, and the object gets an empty mesh.
        /// </summary>
        public static GameObject CreateOverlayMesh(IEnumerable<ClientConfig> points, ClientConfig origin, Material material, ClientConfig tileSize)
        {
            ViewportTransform isometric = UnityConfig.IsometricTransform;
            // The bounds start inverted so that the first point sets all four. Only the A() and
            // B() parts of each point are read, so the middle component plays no part in the area.
            float minX = float.MaxValue, maxX = float.MinValue, minZ = float.MaxValue, maxZ = float.MinValue;
            foreach (ClientConfig point in points)
            {
                if (point.A() > maxX)
                {
                    maxX = point.A();
                }
                if (point.A() < minX)
                {
                    minX = point.A();
                }
                if (point.B() > maxZ)
                {
                    maxZ = point.B();
                }
                if (point.B() < minZ)
                {
                    minZ = point.B();
                }
            }
            // The box is widened by one unit toward lower A and toward higher B. For example,
            // points spanning A 2..4 and B 5..6 give min (1, 0, 5) and max (4, 0, 7).
            ClientConfig min = new ClientConfig(minX - 1, 0, minZ);
            ClientConfig max = new ClientConfig(maxX, 0, maxZ + 1);
            ViewportTransform uvTransform = new ViewportTransform(1, 1);
            // Each UV corner that comes out of uvTransform is multiplied component-wise by uvScale
            // and then shifted by uvOffset, so its A() part is halved and its a() part becomes a
            // quarter of itself plus 0.25.
            ClientConfig uvScale = new ClientConfig(0.5f, 0.25f, 0);
            ClientConfig uvOffset = new ClientConfig(0, 0.25f, 0);
            Mesh mesh = new Mesh();
            GameObject meshObject = new GameObject(string.Format(Messages2.JP(), ++meshCounter));
            meshObject.transform.parent = rootObject.transform;
            meshObject.AddComponent<MeshFilter>().mesh = mesh;
            meshObject.AddComponent<MeshRenderer>();
            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<int> triangles = new List<int>();
            List<Color> colors = new List<Color>();
            // The row loop has no increment clause. Row advances by rowHeight at the bottom of the
            // body, so each pass must leave rowHeight above zero or the loop would not move.
            for (float row = min.B(); row <= max.B(); )
            {
                // rowFraction comes from the offset of row from origin.B() in tile units. When
                // FloatMath.B(0, rowFraction) holds, it is forced to 1, so the step is a whole
                // tile and the loop keeps advancing.
                float rowFraction = FloatMath.A(FloatMath.G((origin.B() - row) / tileSize.B()));
                if (FloatMath.B(0, rowFraction)) rowFraction = 1;
                float rowHeight = tileSize.B() * rowFraction;
                // The cover is capped at 1, and it clips the last row at max.B(). For example,
                // with max.B() 7, row 6.5 and rowHeight 1, rowCover is 0.5 and the quad's top edge
                // sits at 7.
                float rowCover = Math.Min(1, (max.B() - row) / rowHeight);
                for (float column = min.A(); column <= max.A(); )
                {
                    // This is the index the first of this cell's four vertices will get. The
                    // triangle indices below are offsets from it.
                    int baseIndex = vertices.Count;
                    // In this method the column fraction comes from column minus origin.A(), and
                    // the column width uses 1 - columnFraction. The other builders take origin.A()
                    // minus column and use the fraction itself.
                    float columnFraction = FloatMath.A(FloatMath.G((column - origin.A()) / tileSize.A()));
                    float columnWidth = tileSize.A() * (1 - columnFraction);
                    float columnCover = Math.Min(1, (max.A() - column) / columnWidth);
                    // If FloatMath.B(0, ...) holds for the smaller cover, break ends the column
                    // loop. No quad is made for this cell and the next row starts.
                    if (FloatMath.B(0, Math.Min(columnCover, rowCover))) break;
                    // The segment stops at a tile boundary or at max.A(), whichever is nearer. For
                    // example, with tileSize.A() 2, columnFraction 0.25 and columnCover 1,
                    // columnEnd is 1 and segmentWidth is 2 × 0.75 = 1.5.
                    float columnEnd = Mathf.Min(1, columnFraction + columnCover);
                    float segmentWidth = tileSize.A() * Mathf.Abs(columnFraction - columnEnd);
                    // The corners go in as top-left, top-right, bottom-left, bottom-right, where
                    // top means higher B. Each corner is mapped through the inverse isometric
                    // transform before conversion to a Unity vector, and the triangle indices
                    // below depend on this order.
                    vertices.Add(UnityConversionHelper.CommonToUnity(isometric.InverseTransform(new ClientConfig(column, 0, row + rowCover * rowHeight))));

                    vertices.Add(UnityConversionHelper.CommonToUnity(isometric.InverseTransform(new ClientConfig(column + segmentWidth, 0, row + rowCover * rowHeight))));
                    vertices.Add(UnityConversionHelper.CommonToUnity(isometric.InverseTransform(new ClientConfig(column, 0, row))));
                    vertices.Add(UnityConversionHelper.CommonToUnity(isometric.InverseTransform(new ClientConfig(column + segmentWidth, 0, row))));

                    // The UV left and right edges follow the segment's place inside its tile,
                    // columnFraction to columnEnd. The third component runs from rowCover at the
                    // top to 1 - rowFraction at the bottom.
                    ClientConfig uvTopLeft = uvTransform.InverseTransform(new ClientConfig(columnFraction, 0, rowCover));
                    ClientConfig uvTopRight = uvTransform.InverseTransform(new ClientConfig(columnFraction + Mathf.Abs(columnFraction - columnEnd), 0, rowCover));
                    ClientConfig uvBottomLeft = uvTransform.InverseTransform(new ClientConfig(columnFraction, 0, 1 - rowFraction));
                    ClientConfig uvBottomRight = uvTransform.InverseTransform(new ClientConfig(columnFraction + Mathf.Abs(columnFraction - columnEnd), 0, 1 - rowFraction));

                    uvTopLeft = new ClientConfig(uvTopLeft.A() * uvScale.A(), uvTopLeft.a() * uvScale.a(), uvTopLeft.B() * uvScale.B()) + uvOffset;
                    uvTopRight = new ClientConfig(uvTopRight.A() * uvScale.A(), uvTopRight.a() * uvScale.a(), uvTopRight.B() * uvScale.B()) + uvOffset;
                    uvBottomLeft = new ClientConfig(uvBottomLeft.A() * uvScale.A(), uvBottomLeft.a() * uvScale.a(), uvBottomLeft.B() * uvScale.B()) + uvOffset;
                    uvBottomRight = new ClientConfig(uvBottomRight.A() * uvScale.A(), uvBottomRight.a() * uvScale.a(), uvBottomRight.B() * uvScale.B()) + uvOffset;

                    // Only the A() and a() parts become the UV, so the B() part scaled by
                    // uvScale's zero is dropped.
                    uvs.Add(new Vector2(uvTopLeft.A(), uvTopLeft.a()));
                    uvs.Add(new Vector2(uvTopRight.A(), uvTopRight.a()));
                    uvs.Add(new Vector2(uvBottomLeft.A(), uvBottomLeft.a()));
                    uvs.Add(new Vector2(uvBottomRight.A(), uvBottomRight.a()));

                    // The two triangles (0,1,2) and (2,1,3) share the 1–2 diagonal and have the
                    // same winding. Reordering the vertices above changes which side of the quad
                    // faces the camera.
                    triangles.Add(baseIndex);
                    triangles.Add(baseIndex + 1);
                    triangles.Add(baseIndex + 2);
                    triangles.Add(baseIndex + 2);
                    triangles.Add(baseIndex + 1);
                    triangles.Add(baseIndex + 3);

                    // Every vertex is white at alpha 0.5. The result is visible only if the
                    // material's shader uses vertex colours.
                    colors.Add(new Color(1, 1, 1, 0.5f));
                    colors.Add(new Color(1, 1, 1, 0.5f));
                    colors.Add(new Color(1, 1, 1, 0.5f));
                    colors.Add(new Color(1, 1, 1, 0.5f));

                    // The column moves by the segment actually drawn, so the next cell starts on
                    // the tile boundary this one ended at.
                    column += segmentWidth;
                }
                row += rowHeight;
            }
            // The vertices are assigned before the triangles, because Unity rejects triangle
            // indices that point past the mesh's current vertex count.
            mesh.vertices = vertices.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.triangles = triangles.ToArray();
            mesh.colors = colors.ToArray();
            mesh.Optimize();
            // The material is set only after the mesh data is complete, on the renderer added when
            // the object was created.
            meshObject.FindComponent<MeshRenderer>(true).material = material;
            return meshObject;
        }

        /// <summary>
        /// Uses the same cell walk as CreateRegionMesh over the widened bounding box of points.
        /// Each cell's UVs are shrunk to a quarter and shifted by a tileOffsets entry chosen from
        /// which sides of the box the cell does not touch, so border and inner cells sample
        /// different parts of the texture. A trigger collider is added at the end.
        /// </summary>
        public static GameObject CreateTiledMesh(IEnumerable<ClientConfig> points, ClientConfig origin, Material material, ClientConfig tileSize)
        {
            // The table is filled on the first call only and is then shared by every later call.
            // Its keys are the edge masks built in the loop below.
            if (tileOffsets == null)
            {
                tileOffsets = new Dictionary<UInt16, Vector2>();
                tileOffsets.Add((UInt16)10, new Vector2(0, 0.25f));
                tileOffsets.Add((UInt16)11, new Vector2(0.25f, 0.25f));
                tileOffsets.Add((UInt16)9, new Vector2(0.5f, 0.25f));
                tileOffsets.Add((UInt16)0, new Vector2(0.75f, 0));
                tileOffsets.Add((UInt16)14, new Vector2(0, 0.125f));
                tileOffsets.Add((UInt16)15, new Vector2(0.25f, 0.125f));
                tileOffsets.Add((UInt16)13, new Vector2(0.5f, 0.125f));
                tileOffsets.Add((UInt16)12, new Vector2(0.75f, -0.25f));
                tileOffsets.Add((UInt16)6, new Vector2(0, 0));
                tileOffsets.Add((UInt16)7, new Vector2(0.25f, 0));
                tileOffsets.Add((UInt16)5, new Vector2(0.5f, 0));
                tileOffsets.Add((UInt16)3, new Vector2(0.75f, -0.5f));
            }

            float minX = float.MaxValue, maxX = float.MinValue, minZ = float.MaxValue, maxZ = float.MinValue;
            foreach (ClientConfig point in points)
            {
                if (point.A() > maxX)
                {
                    maxX = point.A();
                }
                if (point.A() < minX)
                {
                    minX = point.A();
                }
                if (point.B() > maxZ)
                {
                    maxZ = point.B();
                }
                if (point.B() < minZ)
                {
                    minZ = point.B();
                }
            }
            ClientConfig min = new ClientConfig(minX - 1, 0, minZ);
            ClientConfig max = new ClientConfig(maxX, 0, maxZ + 1);
            // The transforms and UV constants match CreateOverlayMesh, so both kinds of mesh read
            // the same texture band before the per-tile offset.
            ViewportTransform isometric = UnityConfig.IsometricTransform;
            ViewportTransform uvTransform = new ViewportTransform(1, 1);
            ClientConfig uvScale = new ClientConfig(0.5f, 0.25f, 0);
            ClientConfig uvOffset = new ClientConfig(0, 0.25f, 0);
            Mesh mesh = new Mesh();
            GameObject meshObject = new GameObject(string.Format(Messages2.Jp(), ++meshCounter));
            meshObject.transform.parent = rootObject.transform;
            meshObject.AddComponent<MeshFilter>().mesh = mesh;
            meshObject.AddComponent<MeshRenderer>();
            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<int> triangles = new List<int>();
            List<Color> colors = new List<Color>();
            for (float row = min.B(); row <= max.B(); )
            {
                float rowFraction = FloatMath.A(FloatMath.G((origin.B() - row) / tileSize.B()));
                if (FloatMath.B(0, rowFraction)) rowFraction = 1;
                float rowHeight = tileSize.B() * rowFraction;
                for (float column = min.A(); column <= max.A(); )
                {
                    // Bit 1 marks a column other than min.A(), bit 2 a column other than max.A() -
                    // 1, bit 4 a row other than max.B() - 1, and bit 8 a row other than min.B().
                    // For example, a cell in the first column and first row of a larger grid gets
                    // 2|4 = 6, which gives offset (0, 0). A fully inner cell gets 15, which gives
                    // (0.25, 0.125).
                    UInt16 tileMask = 0;
                    // These are exact float comparisons. They match only when the walk lands
                    // exactly on those values, as it does when the bounds and tile steps are whole
                    // numbers.
                    if (column != min.A())
                    {
                        tileMask |= 1;
                    }
                    if (column != max.A() - 1)
                    {
                        tileMask |= 2;
                    }
                    if (row != max.B() - 1)
                    {
                        tileMask |= 4;
                    }
                    if (row != min.B())
                    {
                        tileMask |= 8;
                    }
                    int baseIndex = vertices.Count;
                    // The column fraction is taken like rowFraction, from origin.A() minus column,
                    // and is forced to 1 under the same FloatMath.B test so the column always
                    // advances.
                    float columnFraction = FloatMath.A(FloatMath.G((origin.A() - column) / tileSize.A()));
                    if (FloatMath.B(0, columnFraction)) columnFraction = 1;
                    float columnWidth = tileSize.A() * columnFraction;
                    float columnCover = Math.Min(1, (max.A() - column) / columnWidth);
                    // The row cover is recomputed for each cell, but it depends only on row, so it
                    // is the same across the whole row.
                    float rowCover = Math.Min(1, (max.B() - row) / rowHeight);
                    if (FloatMath.B(0, Math.Min(columnCover, rowCover))) break;

                    vertices.Add(UnityConversionHelper.CommonToUnity(isometric.InverseTransform(new ClientConfig(column, 0, row + rowCover * rowHeight))));
                    // The right edge is at column + columnCover × columnWidth, so the last column
                    // is clipped at max.A() while the loop still steps by a full width.
                    vertices.Add(UnityConversionHelper.CommonToUnity(isometric.InverseTransform(new ClientConfig(column + columnCover * columnWidth, 0, row + rowCover * rowHeight))));
                    vertices.Add(UnityConversionHelper.CommonToUnity(isometric.InverseTransform(new ClientConfig(column, 0, row))));
                    vertices.Add(UnityConversionHelper.CommonToUnity(isometric.InverseTransform(new ClientConfig(column + columnCover * columnWidth, 0, row))));

                    // The UV left edge is 1 - columnFraction and the right edge is columnCover,
                    // mirroring how the row UVs run from 1 - rowFraction to rowCover.
                    ClientConfig uvTopLeft = uvTransform.InverseTransform(new ClientConfig(1 - columnFraction, 0, rowCover));
                    ClientConfig uvTopRight = uvTransform.InverseTransform(new ClientConfig(columnCover, 0, rowCover));
                    ClientConfig uvBottomLeft = uvTransform.InverseTransform(new ClientConfig(1 - columnFraction, 0, 1 - rowFraction));
                    ClientConfig uvBottomRight = uvTransform.InverseTransform(new ClientConfig(columnCover, 0, 1 - rowFraction));

                    uvTopLeft = new ClientConfig(uvTopLeft.A() * uvScale.A(), uvTopLeft.a() * uvScale.a(), uvTopLeft.B() * uvScale.B()) + uvOffset;
                    uvTopRight = new ClientConfig(uvTopRight.A() * uvScale.A(), uvTopRight.a() * uvScale.a(), uvTopRight.B() * uvScale.B()) + uvOffset;
                    uvBottomLeft = new ClientConfig(uvBottomLeft.A() * uvScale.A(), uvBottomLeft.a() * uvScale.a(), uvBottomLeft.B() * uvScale.B()) + uvOffset;
                    uvBottomRight = new ClientConfig(uvBottomRight.A() * uvScale.A(), uvBottomRight.a() * uvScale.a(), uvBottomRight.B() * uvScale.B()) + uvOffset;

                    // The cell's UV is scaled by 0.25 and moved by the mask's offset. For mask 15,
                    // a corner at (0.4, 0.3) becomes (0.1 + 0.25, 0.075 + 0.125) = (0.35, 0.2).
                    uvs.Add(new Vector2(uvTopLeft.A(), uvTopLeft.a()) * 0.25f + tileOffsets[tileMask]);
                    uvs.Add(new Vector2(uvTopRight.A(), uvTopRight.a()) * 0.25f + tileOffsets[tileMask]);
                    uvs.Add(new Vector2(uvBottomLeft.A(), uvBottomLeft.a()) * 0.25f + tileOffsets[tileMask]);
                    uvs.Add(new Vector2(uvBottomRight.A(), uvBottomRight.a()) * 0.25f + tileOffsets[tileMask]);

                    triangles.Add(baseIndex);
                    triangles.Add(baseIndex + 1);
                    triangles.Add(baseIndex + 2);
                    triangles.Add(baseIndex + 2);
                    triangles.Add(baseIndex + 1);
                    triangles.Add(baseIndex + 3);

                    colors.Add(new Color(1, 1, 1, 0.5f));
                    colors.Add(new Color(1, 1, 1, 0.5f));
                    colors.Add(new Color(1, 1, 1, 0.5f));
                    colors.Add(new Color(1, 1, 1, 0.5f));
                    // The column advances by a full columnWidth even when the cell was clipped.
                    // The next pass then finds the column past max.A() or with a cover that ends
                    // the loop.
                    column += columnWidth;
                }
                row += rowHeight;
            }
            mesh.vertices = vertices.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.triangles = triangles.ToArray();
            mesh.colors = colors.ToArray();
            mesh.Optimize();
            meshObject.FindComponent<MeshRenderer>(true).material = material;
            // The collider is added after the mesh is set, so Unity can fit a newly added
            // BoxCollider to the mesh bounds. isTrigger makes it report overlaps without blocking
            // physics bodies.
            meshObject.AddComponent<BoxCollider>().isTrigger = true;
            return meshObject;
        }

        private enum Quadrant : int
        {
            First = 0,
            Second = 1,
            Third = 2,
            Fourth = 3,
        }

        /// <summary>
        /// This stays null until the first CreateTiledMesh call fills it. It maps an edge mask to
        /// the UV offset for that kind of cell.
        /// </summary>
        private static Dictionary<UInt16, Vector2> tileOffsets = null;

        /// <summary>
        /// Builds a nine-slice frame around the points' box. The box is grown by margin on every
        /// side, an inner rectangle is placed at 20%–80% of each side, and eight quads are emitted
        /// for the 3×3 grid of cells, with the centre left open. origin and tileSize are not read
        /// here, so the frame is the same whatever the tiling.
        /// </summary>
        public static GameObject CreateFrameMesh(IEnumerable<ClientConfig> points, ClientConfig origin, Material material, ClientConfig tileSize)
        {
            ViewportTransform isometric = UnityConfig.IsometricTransform;
            float minX = float.MaxValue, maxX = float.MinValue, minZ = float.MaxValue, maxZ = float.MinValue;
            foreach (ClientConfig point in points)
            {
                if (point.A() > maxX)
                {
                    maxX = point.A();
                }
                if (point.A() < minX)
                {
                    minX = point.A();
                }
                if (point.B() > maxZ)
                {
                    maxZ = point.B();
                }
                if (point.B() < minZ)
                {
                    minZ = point.B();
                }
            }
            float innerStart = 0.2f;
            float innerEnd = 0.8f;
            // The box gets the same one-unit widening as the grid builders and is then pushed out
            // by margin. Points spanning A 2..4 and B 5..6 give outer A 0.5..4.5 and B 4.5..7.5.
            // The inner rectangle is then A 1.3..3.7 and B 5.1..6.9.
            ClientConfig min = new ClientConfig(minX - 1, 0, minZ);
            ClientConfig max = new ClientConfig(maxX, 0, maxZ + 1);
            float margin = 0.5f;
            min.A(min.A() - margin);
            min.B(min.B() - margin);
            max.A(max.A() + margin);
            max.B(max.B() + margin);
            Vector2 innerMin = new Vector2(min.A() + (max.A() - min.A()) * innerStart, min.B() + (max.B() - min.B()) * innerStart);
            Vector2 innerMax = new Vector2(min.A() + (max.A() - min.A()) * innerEnd, min.B() + (max.B() - min.B()) * innerEnd);
            // The Rect's x range holds the A bounds and its y range holds the B bounds.
            Rect outer = new Rect();
            outer.xMin = min.A();
            outer.xMax = max.A();
            outer.yMin = min.B();
            outer.yMax = max.B();
            Rect inner = new Rect();
            inner.xMin = innerMin.x;
            inner.xMax = innerMax.x;
            inner.yMin = innerMin.y;
            inner.yMax = innerMax.y;
            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<int> triangles = new List<int>();
            List<Color> colors = new List<Color>();
            // These are four breakpoints per axis: outer min, inner min, inner max and outer max.
            // Each Vector3 carries both axes, with x used for column edges and z for row edges, so
            // cell (column, row) spans corners[column] to corners[column + 1].
            Vector3[] corners = new Vector3[] { new Vector3(outer.xMin, 0, outer.yMin), new Vector3(inner.xMin, 0, inner.yMin), new Vector3(inner.xMax, 0, inner.yMax), new Vector3(outer.xMax, 0, outer.yMax) };
            // The same breakpoints in 0..1 texture space, so the frame's borders always take the
            // outer 20% of the texture on each side, however large the frame is.
            Vector2[] uvCorners = new Vector2[] { new Vector2(0, 0), new Vector2(innerStart, innerStart), new Vector2(innerEnd, innerEnd), new Vector2(1, 1) };
            int column, nextColumn, row, nextRow;
            for (column = 0; column < 3; column++)
            {
                nextColumn = column + 1;
                for (row = 0; row < 3; row++)
                {
                    if (!(column == 1 && row == 1))
                    { // Skip the hole
                        nextRow = row + 1;
                        // The vertex order here is (column,row), (column,nextRow),
                        // (nextColumn,row), (nextColumn,nextRow). This differs from the grid
                        // builders, but the triangle pattern below uses the same index offsets.
                        vertices.Add(UnityConversionHelper.CommonToUnity(isometric.InverseTransform(new ClientConfig(corners[column].x, 0, corners[row].z))));
                        vertices.Add(UnityConversionHelper.CommonToUnity(isometric.InverseTransform(new ClientConfig(corners[column].x, 0, corners[nextRow].z))));
                        vertices.Add(UnityConversionHelper.CommonToUnity(isometric.InverseTransform(new ClientConfig(corners[nextColumn].x, 0, corners[row].z))));
                        vertices.Add(UnityConversionHelper.CommonToUnity(isometric.InverseTransform(new ClientConfig(corners[nextColumn].x, 0, corners[nextRow].z))));
                        // The UVs go through the isometric inverse transform like the positions.
                        // Then their A() part is halved and their a() part is halved and raised by
                        // 0.25.
                        ClientConfig uv0 = isometric.InverseTransform(new ClientConfig(uvCorners[column].x, 0, uvCorners[row].y));
                        ClientConfig uv1 = isometric.InverseTransform(new ClientConfig(uvCorners[column].x, 0, uvCorners[nextRow].y));
                        ClientConfig uv2 = isometric.InverseTransform(new ClientConfig(uvCorners[nextColumn].x, 0, uvCorners[row].y));
                        ClientConfig uv3 = isometric.InverseTransform(new ClientConfig(uvCorners[nextColumn].x, 0, uvCorners[nextRow].y));
                        uv0.A(uv0.A() * 0.5f);
                        uv1.A(uv1.A() * 0.5f);
                        uv2.A(uv2.A() * 0.5f);
                        uv3.A(uv3.A() * 0.5f);
                        uv0.a(uv0.a() * 0.5f + 0.25f);
                        uv1.a(uv1.a() * 0.5f + 0.25f);
                        uv2.a(uv2.a() * 0.5f + 0.25f);
                        uv3.a(uv3.a() * 0.5f + 0.25f);
                        uvs.Add(new Vector2(uv0.A(), uv0.a()));
                        uvs.Add(new Vector2(uv1.A(), uv1.a()));
                        uvs.Add(new Vector2(uv2.A(), uv2.a()));
                        uvs.Add(new Vector2(uv3.A(), uv3.a()));
                        colors.Add(new Color(1, 1, 1, 0.5f));
                        colors.Add(new Color(1, 1, 1, 0.5f));
                        colors.Add(new Color(1, 1, 1, 0.5f));
                        colors.Add(new Color(1, 1, 1, 0.5f));
                    }
                }
            }
            int index;
            // The triangles are added after all cells, one quad per four vertices, so eight cells
            // give 32 vertices and 48 indices.
            for (index = 0; index < vertices.Count; index += 4)
            {
                triangles.Add(index);
                triangles.Add(index + 1);
                triangles.Add(index + 2);
                triangles.Add(index + 2);
                triangles.Add(index + 1);
                triangles.Add(index + 3);
            }

            {
                // Here the mesh is filled before its object exists, and the material goes straight
                // onto the renderer returned by AddComponent.
                Mesh mesh = new Mesh();
                mesh.vertices = vertices.ToArray();
                mesh.uv = uvs.ToArray();
                mesh.triangles = triangles.ToArray();
                mesh.colors = colors.ToArray();
                mesh.Optimize();
                GameObject meshObject = new GameObject(string.Format(Messages2.JP(), ++meshCounter));
                meshObject.transform.parent = rootObject.transform;
                meshObject.AddComponent<MeshFilter>().mesh = mesh;
                meshObject.AddComponent<MeshRenderer>().material = material;
                return meshObject;
            }
        }

        /// <summary>
        /// Runs the same cell walk as CreateTiledMesh, but over start to end exactly, with no
        /// widening and no per-tile UV offset. If start lies beyond end on either axis, a loop
        /// never runs and the mesh is empty.
        /// </summary>
        public static GameObject CreateRegionMesh(ClientConfig start, ClientConfig end, ClientConfig origin, Material material, ClientConfig tileSize)
        {

            ViewportTransform isometric = UnityConfig.IsometricTransform;
            ViewportTransform uvTransform = new ViewportTransform(1, 1);
            ClientConfig uvScale = new ClientConfig(0.5f, 0.25f, 0);
            ClientConfig uvOffset = new ClientConfig(0, 0.25f, 0);
            Mesh mesh = new Mesh();
            GameObject meshObject = new GameObject(string.Format(Messages2.JQ(), ++meshCounter));
            meshObject.transform.parent = rootObject.transform;
            meshObject.AddComponent<MeshFilter>().mesh = mesh;
            meshObject.AddComponent<MeshRenderer>();
            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<int> triangles = new List<int>();
            List<Color> colors = new List<Color>();
            for (float row = start.B(); row <= end.B(); )
            {
                // The row step is handled as in the other builders. A rowFraction that FloatMath.B
                // matches to 0 becomes a full tile, so the row loop always advances.
                float rowFraction = FloatMath.A(FloatMath.G((origin.B() - row) / tileSize.B()));
                if (FloatMath.B(0, rowFraction)) rowFraction = 1;
                float rowHeight = tileSize.B() * rowFraction;
                for (float column = start.A(); column <= end.A(); )
                {
                    int baseIndex = vertices.Count;
                    float columnFraction = FloatMath.A(FloatMath.G((origin.A() - column) / tileSize.A()));
                    if (FloatMath.B(0, columnFraction)) columnFraction = 1;
                    float columnWidth = tileSize.A() * columnFraction;
                    // For example, with tileSize.A() 1, end.A() 3.5, column 3 and columnFraction
                    // 1, columnWidth is 1 and columnCover is 0.5, so the quad's right edge lands
                    // at 3.5.
                    float columnCover = Math.Min(1, (end.A() - column) / columnWidth);
                    float rowCover = Math.Min(1, (end.B() - row) / rowHeight);
                    if (FloatMath.B(0, Math.Min(columnCover, rowCover))) break;

                    vertices.Add(UnityConversionHelper.CommonToUnity(isometric.InverseTransform(new ClientConfig(column, 0, row + rowCover * rowHeight))));
                    vertices.Add(UnityConversionHelper.CommonToUnity(isometric.InverseTransform(new ClientConfig(column + columnCover * columnWidth, 0, row + rowCover * rowHeight))));
                    vertices.Add(UnityConversionHelper.CommonToUnity(isometric.InverseTransform(new ClientConfig(column, 0, row))));
                    vertices.Add(UnityConversionHelper.CommonToUnity(isometric.InverseTransform(new ClientConfig(column + columnCover * columnWidth, 0, row))));

                    ClientConfig uvTopLeft = uvTransform.InverseTransform(new ClientConfig(1 - columnFraction, 0, rowCover));
                    ClientConfig uvTopRight = uvTransform.InverseTransform(new ClientConfig(columnCover, 0, rowCover));
                    ClientConfig uvBottomLeft = uvTransform.InverseTransform(new ClientConfig(1 - columnFraction, 0, 1 - rowFraction));
                    ClientConfig uvBottomRight = uvTransform.InverseTransform(new ClientConfig(columnCover, 0, 1 - rowFraction));

                    uvTopLeft = new ClientConfig(uvTopLeft.A() * uvScale.A(), uvTopLeft.a() * uvScale.a(), uvTopLeft.B() * uvScale.B()) + uvOffset;
                    uvTopRight = new ClientConfig(uvTopRight.A() * uvScale.A(), uvTopRight.a() * uvScale.a(), uvTopRight.B() * uvScale.B()) + uvOffset;
                    uvBottomLeft = new ClientConfig(uvBottomLeft.A() * uvScale.A(), uvBottomLeft.a() * uvScale.a(), uvBottomLeft.B() * uvScale.B()) + uvOffset;
                    uvBottomRight = new ClientConfig(uvBottomRight.A() * uvScale.A(), uvBottomRight.a() * uvScale.a(), uvBottomRight.B() * uvScale.B()) + uvOffset;

                    uvs.Add(new Vector2(uvTopLeft.A(), uvTopLeft.a()));
                    uvs.Add(new Vector2(uvTopRight.A(), uvTopRight.a()));
                    uvs.Add(new Vector2(uvBottomLeft.A(), uvBottomLeft.a()));
                    uvs.Add(new Vector2(uvBottomRight.A(), uvBottomRight.a()));

                    triangles.Add(baseIndex);
                    triangles.Add(baseIndex + 1);
                    triangles.Add(baseIndex + 2);
                    triangles.Add(baseIndex + 2);
                    triangles.Add(baseIndex + 1);
                    triangles.Add(baseIndex + 3);

                    colors.Add(new Color(1, 1, 1, 0.5f));
                    colors.Add(new Color(1, 1, 1, 0.5f));
                    colors.Add(new Color(1, 1, 1, 0.5f));
                    colors.Add(new Color(1, 1, 1, 0.5f));

                    column += columnWidth;
                }
                row += rowHeight;
            }
            mesh.vertices = vertices.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.triangles = triangles.ToArray();
            mesh.colors = colors.ToArray();
            mesh.Optimize();
            meshObject.FindComponent<MeshRenderer>(true).material = material;
            // The trigger collider is added after the mesh data, as in CreateTiledMesh.
            meshObject.AddComponent<BoxCollider>().isTrigger = true;
            return meshObject;
        }

    }
}
