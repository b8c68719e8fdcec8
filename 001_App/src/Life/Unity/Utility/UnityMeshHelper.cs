/*
 * Builds quads for drawing atlas sprites. CreateSimpleMesh makes a dynamic 2x2 quad centred on the
 * origin. CreateMeshFromSpriteData fills that quad, or a mesh passed in, with UVs cut from an NGUI
 * atlas sprite and vertices sized from the sprite's pixels.
 */
using UnityEngine;
using static LifeViewMonoBehaviour;

namespace Life.Unity.Utility
{
    public static class UnityMeshHelper
    {
        public static Mesh CreateSimpleMesh()
        {
            Mesh mesh = new Mesh();
            // Marked dynamic because CreateMeshFromSpriteData rewrites its vertices and UVs.
            mesh.MarkDynamic();

            mesh.vertices = new Vector3[4] { 
                new Vector3(  1f,  1f, 0f),
                new Vector3(  1f, -1f, 0f),
                new Vector3( -1f,  1f, 0f),
                new Vector3( -1f, -1f, 0f) 
            };

            // Two triangles share vertices 1 and 2, which form the diagonal of the quad.
            mesh.triangles = new int[6] { 0, 1, 2, 2, 1, 3 };

            mesh.uv = new Vector2[4] {
                new Vector2(-1f, 1f),
                new Vector2( 1f, 1f),
                new Vector2(-1f,-1f),
                new Vector2( 1f,-1f)
            };

            return mesh;
        }

        public static Mesh CreateMeshFromSpriteData(UIAtlas atlas, UISpriteData spriteData, bool mirrored = false, Mesh existingMesh = null)
        {
            Mesh mesh = existingMesh;
            if (null == mesh)
            {
                mesh = CreateSimpleMesh();
            }

            /// 텍스쳐 데이터.
            Rect inner = new Rect(spriteData.x, spriteData.y, spriteData.width, spriteData.height);
            // Turns the sprite's pixel rectangle into texture coordinates using the atlas
            // texture's width and height.
            inner = NGUIMath.ConvertToTexCoords(inner, atlas.texture.width, atlas.texture.height);
            // Outer is a copy of inner, so on an eight-vertex mesh both rings get the same UVs.
            Rect outer = inner;

            if (mesh.vertices.Length == 8)
            {
                // Mirroring swaps xMin and xMax, which flips the sprite horizontally.
                if (mirrored)
                {
                    mesh.uv = new Vector2[8]
                    {
                        new Vector2(inner.xMax, inner.yMax),
                        new Vector2(inner.xMin, inner.yMax),
                        new Vector2(inner.xMax, inner.yMin),
                        new Vector2(inner.xMin, inner.yMin),
                        new Vector2(outer.xMax, outer.yMax),
                        new Vector2(outer.xMin, outer.yMax),
                        new Vector2(outer.xMax, outer.yMin),
                        new Vector2(outer.xMin, outer.yMin)
                    };
                }
                else
                {
                    mesh.uv = new Vector2[8]
                    {
                        new Vector2(inner.xMin, inner.yMax),
                        new Vector2(inner.xMax, inner.yMax),
                        new Vector2(inner.xMin, inner.yMin),
                        new Vector2(inner.xMax, inner.yMin),
                        new Vector2(outer.xMin, outer.yMax),
                        new Vector2(outer.xMax, outer.yMax),
                        new Vector2(outer.xMin, outer.yMin),
                        new Vector2(outer.xMax, outer.yMin)
                    };
                }
            }
            else if (mirrored)
            {
                // UV order follows the vertices set below: top-left, top-right, bottom-left,
                // bottom-right.
                mesh.uv = new Vector2[4] 
                {
                    new Vector2(inner.xMax, inner.yMax),
                    new Vector2(inner.xMin, inner.yMax),
                    new Vector2(inner.xMax, inner.yMin),
                    new Vector2(inner.xMin, inner.yMin)
                };
            }
            else
            {
                mesh.uv = new Vector2[4] 
                {
                    new Vector2(inner.xMin, inner.yMax),
                    new Vector2(inner.xMax, inner.yMax),
                    new Vector2(inner.xMin, inner.yMin),
                    new Vector2(inner.xMax, inner.yMin)
                };
            }

            ///  버텍스 데이터.
            Vector2 pixelSize = new Vector2(0.01f, 0.01f); 

            // Pixels are scaled by the atlas pixelSize and then by 0.01. A 64x32 sprite with atlas
            // pixelSize 1 gives a size of 0.64 by 0.32.
            Vector2 size = new Vector2(spriteData.width * atlas.pixelSize, spriteData.height * atlas.pixelSize);
            // Horizontal padding is left minus right; vertical padding uses only the bottom value.
            Vector2 paddingSize = new Vector2((spriteData.paddingLeft - spriteData.paddingRight) * atlas.pixelSize, (spriteData.paddingBottom) * atlas.pixelSize);

            size.x = size.x * pixelSize.x;
            size.y = size.y * pixelSize.y;
            paddingSize.x = paddingSize.x * pixelSize.x;
            paddingSize.y = paddingSize.y * pixelSize.y;

            // The quad is centred on x and stands on its bottom edge: y runs from paddingSize.y to
            // size.y plus paddingSize.y. X is shifted by half the horizontal padding, negated when
            // mirrored. With width 64, paddingLeft 4, paddingRight 0 and pixelSize 1, x runs from
            // -0.30 to 0.34, or from -0.34 to 0.30 when mirrored.
            mesh.vertices = new Vector3[4] 
            {
                new Vector3(-size.x * 0.5f + paddingSize.x * (mirrored ? -0.5f : 0.5f),  size.y             + paddingSize.y, 0f),
                new Vector3( size.x * 0.5f + paddingSize.x * (mirrored ? -0.5f : 0.5f),  size.y             + paddingSize.y, 0f),
                new Vector3(-size.x * 0.5f + paddingSize.x * (mirrored ? -0.5f : 0.5f),  paddingSize.y, 0f),
                new Vector3( size.x * 0.5f + paddingSize.x * (mirrored ? -0.5f : 0.5f),  paddingSize.y, 0f)
            };

            return mesh;
        }
    }
}
