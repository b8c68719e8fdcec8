namespace App.Threading
{
    /// <summary>
    /// What an entity view hands to the callback of IEntityView.Render. Nothing reads it yet.
    /// </summary>
    public class RenderResult
    {
    }
}
