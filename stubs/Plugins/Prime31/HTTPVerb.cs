// Stands in for Prime31's HTTPVerb: the request methods of P31RestKit.
namespace Prime31
{
    public enum HTTPVerb
    {
        GET,
        POST,
        PUT,
        DELETE
    }
}
