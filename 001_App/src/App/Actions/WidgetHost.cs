namespace App.Actions
{
    /// <summary>
    /// Base of the widget controllers (WidgetBase). Nothing is called through it.
    /// </summary>
    public abstract class WidgetHost
    {
    }
}
