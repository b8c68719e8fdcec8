// Stands in for the social hit builder of the analytics SDK behind hi (its name was obfuscated):
// network A, action a and target B.
public sealed class hM : hj<hM>
{
    public hM A(string network)
    {
        return this;
    }

    public hM a(string action)
    {
        return this;
    }

    public hM B(string target)
    {
        return this;
    }
}
