/// <summary>
/// The component of the loading-screen prefab: it shows the loading progress and removes the
/// screen once loading is done.
/// </summary>
public interface IUnityLoadingScreen
{
    /// <summary>Progress from 0 to 1.</summary>
    void SetProgress(float progress);
    void Destroy();
}
