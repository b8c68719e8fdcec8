// Stands in for the exception hit builder of the analytics SDK behind hi (its name was
// obfuscated): description A(string) and fatal A(bool).
public sealed class hL : hj<hL>
{
    public hL A(string description)
    {
        return this;
    }

    public hL A(bool fatal)
    {
        return this;
    }
}
