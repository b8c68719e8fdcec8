namespace Hud
{
    public interface INativeCallback
    {
    }
}
