// Stands in for the hit builder base of the analytics SDK behind hi (its name was obfuscated):
// A(index, value) sets a custom dimension and returns the builder.
public abstract class hj<T>
{
    public T A(int index, string value)
    {
        return (T)(object)this;
    }
}
