// Stands in for the event hit builder of the analytics SDK behind hi (its name was obfuscated):
// category A, action a, label B and value A(long).
public sealed class hk : hj<hk>
{
    public hk A(string category)
    {
        return this;
    }

    public hk a(string action)
    {
        return this;
    }

    public hk B(string label)
    {
        return this;
    }

    public hk A(long value)
    {
        return this;
    }
}
