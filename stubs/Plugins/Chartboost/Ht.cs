// Stands in for the Chartboost SDK's ad location (its name was obfuscated to Ht); Xo is the one
// location the code uses, the default one.
public sealed class Ht
{
    public static readonly Ht Xo = new Ht("Default");

    private readonly string name;

    private Ht(string name)
    {
        this.name = name;
    }

    public override string ToString()
    {
        return name;
    }
}
