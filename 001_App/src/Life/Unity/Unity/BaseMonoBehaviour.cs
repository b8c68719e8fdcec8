namespace Life.Unity.Unity
{
    /// <summary>
    /// Base MonoBehaviour of the generated view containers (ApplicationViewMonoBehaviour).
    /// </summary>
    public abstract class BaseMonoBehaviour : UnityEngine.MonoBehaviour
    {
    }
}
