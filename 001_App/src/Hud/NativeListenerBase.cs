namespace Hud
{
    public abstract class NativeListenerBase
    {
    }
}
