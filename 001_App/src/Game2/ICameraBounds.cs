using UnityEngine;

namespace Game2
{
    /// <summary>
    /// Limits where a camera may be placed (CameraBounds).
    /// </summary>
    public interface ICameraBounds
    {
        /// <summary>
        /// Returns the position moved inside the bounds for this camera.
        /// </summary>
        Vector3 Clamp(Camera camera, Vector3 position);
    }
}
