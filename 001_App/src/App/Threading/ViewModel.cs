namespace App.Threading
{
    /// <summary>
    /// The model an entity view shows (IEntityView.GetModel). Nothing reads it yet.
    /// </summary>
    public class ViewModel
    {
    }
}
