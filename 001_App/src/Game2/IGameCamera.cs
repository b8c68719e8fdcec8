using UnityEngine;

namespace Game2
{
    /// <summary>
    /// The game camera (CameraWrapper): zoom, picking rays and the layers it shows.
    /// </summary>
    public interface IGameCamera
    {
        float GetZoom();
        void SetZoom(float zoom);
        Ray ScreenPointToRay(Vector3 position);
        int GetLayerMask();
    }
}
