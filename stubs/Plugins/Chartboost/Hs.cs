// Stands in for the Chartboost SDK's settings (its name was obfuscated to Hs): the app id (wy)
// and the app signature (wZ).
public static class Hs
{
    public static string wy;
    public static string wZ;
}
