/*
 * Converts positions component by component between Unity Vector3 and ClientConfig, and maps float
 * positions to integer GridCoord tiles.
 */
using UnityEngine;
using Game2;
using ClientConfig = Common2.ClientConfig;

namespace Life.Unity.Utility
{
    public static class UnityConversionHelper
    {
        public static Vector3 CommonToUnity(ClientConfig common)
        {
            return new Vector3(
                common.X,
                common.Y,
                common.Z
                );
        }

        public static ClientConfig UnityToCommon(Vector3 unity)
        {
            return new ClientConfig(
                unity.x,
                unity.y,
                unity.z
                );
        }

        public static GridCoord CommonToTile(ClientConfig common)
        {
            return FloatToTile(
                common.X,
                common.Y,
                common.Z
                );
        }

        public static GridCoord FloatToTile(float x, float y, float z)
        {
            return new GridCoord(
                CommonXToTileX(x),
                CommonYToTileY(y),
                CommonZToTileZ(z)
                );
        }

        /// <summary>
        /// Each axis rounds differently: x rounds up, y to the nearest integer and z down. For
        /// (1.2, 1.5, 1.8) the tile is (2, 2, 1).
        /// </summary>
        public static int CommonXToTileX(float x)
        {
            return Mathf.CeilToInt(x);
        }

        public static int CommonYToTileY(float y)
        {
            // RoundToInt sends halves to the even neighbour, so 2.5 gives 2 but 3.5 gives 4.
            return Mathf.RoundToInt(y);
        }

        public static int CommonZToTileZ(float z)
        {
            return Mathf.FloorToInt(z);
        }

        public static ClientConfig TileToCommon(GridCoord tile)
        {
            // Column, Row and Layer map back to X, Y and Z, so a float-to-tile-to-float round trip
            // drops the fractional part.
            return new ClientConfig((float)tile.Column, (float)tile.Row, (float)tile.Layer);
        }
    }

}
