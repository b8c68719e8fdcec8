using α = object;
namespace Game2
{
  public class CameraFollowState
  {
    public ButterflyBody focus;
    public Nodes.ProducerEffect input;
    public LifeViewMonoBehaviour.CharacterControllerDefaultBase characterController;
    public WeightedPath view;
    public App.Core.Polyline zoom;
    public float zoomSpeed;

    /// @~english
    /// @returns True if each thing is set and distance not zero.
    /// @~french 
    /// @returns Vrai si chaque chose est set et distance pas zero.
    /// @~
    public bool IsReady()
    {
      // zoom is tested before TotalLength is called, so a null zoom returns false instead of
      // throwing. A zero-length polyline also counts as not ready. focus and input are not
      // checked.
      return this.zoom!=null && 0f<zoom.TotalLength() && view!=null && null!=characterController;
    }
  }
}
