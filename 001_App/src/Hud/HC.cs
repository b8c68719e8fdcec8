namespace Hud
{
    public interface HC
    {
    }
}
