namespace App.Actions
{
    public abstract class WidgetHost
    {
    }
}
