/*
 * Wraps a Unity camera, forces it into orthographic mode and routes position and size changes
 * through an optional bounds object and a minimum and maximum size. SetPosition and SetOrthoSize
 * both re-clamp the position through the bounds, because a larger view leaves less room for the
 * centre. Zoom, ortho size, clip planes, culling mask and coordinate conversions go straight to
 * the camera.
 */
using UnityEngine;

namespace App.Actions
{
  public class CameraWrapper : Game2.IGameCamera
  {
    private Camera camera;
    private Game2.ICameraBounds bounds;
    private float maxSize;
    private float minSize;

    public Camera GetCamera() {return camera;}
    private void SetCamera(Camera o) {camera = o;}
    public Game2.ICameraBounds GetBounds() {return bounds;}
    public void SetBounds(Game2.ICameraBounds o) {bounds = o;}
    public float GetMaxSize() {return maxSize;}
    private void SetMaxSize(float o) {maxSize = o;}
    public float GetMinSize() {return minSize;}
    private void SetMinSize(float o) {minSize = o;}

    /// <summary>
    /// The camera starts at the maximum size, the widest view. The constructor sets the size
    /// without clamping and without applying the bounds to the current position.
    /// </summary>
    public CameraWrapper(Camera camera, Game2.ICameraBounds bounds, float minSize, float maxSize)
    {
      SetCamera(camera);
      SetBounds(bounds);
      SetMaxSize(maxSize);
      SetMinSize(minSize);
      GetCamera().orthographic = true;
      GetCamera().orthographicSize = GetMaxSize();
    }

    public Vector3 GetPosition() {return GetCamera().transform.position;}

    /// <summary>
    /// With bounds set, the stored position is the clamped one, so reading it back can differ from
    /// the value passed in.
    /// </summary>
    public void SetPosition(Vector3 position)
    {
      if (GetBounds() != null)
        GetCamera().transform.position = GetBounds().Clamp(GetCamera(), position);
      else
        GetCamera().transform.position = position;
    }

    public float GetOrthoSize() {return GetCamera().orthographicSize;}
    /// <summary>
    /// Zoom is the orthographic size itself, so a larger zoom value shows more of the world.
    /// </summary>
    public float GetZoom() {return GetOrthoSize();}
    public void SetZoom(float o) {SetOrthoSize(o);}

    /// <summary>
    /// The size is clamped first, then the current position is re-clamped for the new view. With
    /// min 2 and max 8, a request of 10 stores 8.
    /// </summary>
    public void SetOrthoSize(float size)
    {
      GetCamera().orthographicSize = Mathf.Clamp(size, GetMinSize(), GetMaxSize());
      if (GetBounds() != null)
        GetCamera().transform.position = GetBounds().Clamp(GetCamera(), GetCamera().transform.position);
    }

    public float GetNearClip() {return GetCamera().nearClipPlane;}
    public void SetNearClip(float o) {GetCamera().nearClipPlane = o;}
    public float GetFarClip() {return GetCamera().farClipPlane;}
    public void SetFarClip(float o) {GetCamera().farClipPlane = o;}
    public int GetCullingMask() {return GetCamera().cullingMask;}
    /// <summary>
    /// Returns the same culling mask as GetCullingMask.
    /// </summary>
    public int GetLayerMask() {return GetCullingMask();}
    public void SetCullingMask(int o) {GetCamera().cullingMask = o;}

    public Ray ScreenPointToRay(Vector3 o) {return GetCamera().ScreenPointToRay(o);}
    public Vector3 ScreenToViewport(Vector3 o) {return GetCamera().ScreenToViewportPoint(o);}
    public Vector3 ScreenToWorld(Vector3 o) {return GetCamera().ScreenToWorldPoint(o);}
    public Ray ViewportToRay(Vector3 o) {return GetCamera().ViewportPointToRay(o);}
    public Vector3 ViewportToScreen(Vector3 o) {return GetCamera().ViewportToScreenPoint(o);}
    public Vector3 ViewportToWorld(Vector3 o) {return GetCamera().ViewportToWorldPoint(o);}
    public Vector3 WorldToScreen(Vector3 o) {return GetCamera().WorldToScreenPoint(o);}
    public Vector3 WorldToViewport(Vector3 o) {return GetCamera().WorldToViewportPoint(o);}

    /// <summary>
    /// Reapplies the current size so it is pulled into the new range and the position is
    /// re-clamped. With a range of 1 to 4 and a current size of 6, the size becomes 4.
    /// </summary>
    public void SetSizeRange(float min, float max)
    {
      SetMinSize(min);
      SetMaxSize(max);
      SetOrthoSize(GetOrthoSize());
    }
  }
}
