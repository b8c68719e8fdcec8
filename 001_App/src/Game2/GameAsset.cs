namespace Game2
{
    /// <summary>
    /// Base of the JSON asset descriptors (App.Actions.AssetBase). It adds no members.
    /// </summary>
    public abstract class GameAsset
    {
    }
}
