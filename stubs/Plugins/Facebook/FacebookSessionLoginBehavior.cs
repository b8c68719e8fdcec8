// Stands in for Prime31's FacebookSessionLoginBehavior: how the SDK signs in.
namespace Prime31
{
    public enum FacebookSessionLoginBehavior
    {
        SSO_WITH_FALLBACK
    }
}
