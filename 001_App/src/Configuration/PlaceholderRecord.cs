/*
 * Empty sealed class with no fields or members of its own.
 */
namespace Configuration
{
    public sealed class PlaceholderRecord
    {
    }
}
