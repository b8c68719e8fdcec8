/// <summary>
/// Body of a request and the headers that go with it. The content is sent as is when it is a
/// byte array or a string, and as its text otherwise.
/// </summary>
public sealed class RequestBody
{
    public readonly object Content;
    public readonly HeaderCollection Headers;

    public RequestBody(object content, HeaderCollection headers)
    {
        Content = content;
        Headers = headers ?? new HeaderCollection();
    }
}
