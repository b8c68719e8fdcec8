// Stands in for an analytics SDK's tracker (its names were obfuscated; hits are built in the
// Google Analytics style): c() is the shared tracker, ZY, Zz, zA and za the four settings
// ServerTracker gives it, and A(hit) sends a hit. There is no service here: it records nothing.
public sealed class hi
{
    private static readonly hi instance = new hi();

    public string ZY;
    public string Zz;
    public string zA;
    public string za;

    public static hi c()
    {
        return instance;
    }

    public void A<T>(hj<T> hit)
    {
    }
}
