// Stands in for the settings of the analytics SDK behind UnityTracker (its name was obfuscated):
// A() is the shared settings object, xy, xZ, xz and YA the four values UnityTracker gives it, YL
// and Yj two switches it turns off. There is no service here: nothing reads them.
public sealed class hC
{
    private static readonly hC instance = new hC();

    public string xy;
    public string xZ;
    public string xz;
    public string YA;
    public bool YL;
    public bool Yj;

    public static hC A()
    {
        return instance;
    }
}
