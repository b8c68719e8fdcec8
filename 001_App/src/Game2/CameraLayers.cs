/*
 * Shows or hides one Unity layer by name on the wrapped camera by setting or clearing that layer's
 * bit in the culling mask. For example, layer 8 is bit value 256.
 */
namespace Game2
{
  public sealed class CameraLayers
  {
    private App.Actions.CameraWrapper camera;

    public App.Actions.CameraWrapper GetCamera() {return camera;}
    private void SetCamera(App.Actions.CameraWrapper o) {camera = o;}

    public CameraLayers(App.Actions.CameraWrapper o) {SetCamera(o);}

    public void SetLayer(string layerName, bool visible)
    {
      int layer = UnityEngine.LayerMask.NameToLayer(layerName);
      App.Actions.CameraWrapper wrapper = GetCamera();
      if (visible)
        wrapper.SetCullingMask(wrapper.GetCullingMask() | 1 << layer);
      else
        wrapper.SetCullingMask(wrapper.GetCullingMask() & ~(1 << layer));
    }
  }
}
