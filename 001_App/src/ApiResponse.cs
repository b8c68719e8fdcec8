using System;
using System.IO;
using System.Net;
using System.Text;

/// <summary>
/// Reply of one request. A request that got no reply (no connection, timeout) is not completed
/// and has status 0 and no content.
/// </summary>
public sealed class ApiResponse : IResponseBase
{
    readonly bool completed;
    readonly int statusCode;
    readonly byte[] content;
    readonly HeaderCollection headers;
    readonly Exception error;

    internal ApiResponse(int statusCode, byte[] content, HeaderCollection headers)
    {
        completed = true;
        this.statusCode = statusCode;
        this.content = content ?? new byte[0];
        this.headers = headers ?? new HeaderCollection();
    }

    internal ApiResponse(Exception error)
    {
        this.error = error;
        content = new byte[0];
        headers = new HeaderCollection();
    }

    public bool IsCompleted()
    {
        return completed;
    }

    /// <summary>
    /// True when the request got no reply or the status is not 2xx.
    /// </summary>
    public bool HasError()
    {
        return !completed || statusCode < 200 || statusCode > 299;
    }

    public int GetStatusCode()
    {
        return statusCode;
    }

    /// <summary>
    /// The body as a byte array, a string (UTF-8) or a stream; any other type is converted from
    /// the text.
    /// </summary>
    public T GetContent<T>()
    {
        if (typeof(T) == typeof(byte[]))
            return (T)(object)content;
        if (typeof(T) == typeof(Stream))
            return (T)(object)new MemoryStream(content);

        string text = Encoding.UTF8.GetString(content);
        if (typeof(T) == typeof(string))
            return (T)(object)text;
        return (T)Convert.ChangeType(text, typeof(T));
    }

    public HeaderCollection GetHeaders()
    {
        return headers;
    }

    /// <summary>
    /// Why the request got no reply; null when it got one.
    /// </summary>
    public Exception GetError()
    {
        return error;
    }

    /// <summary>
    /// Same as IsCompleted.
    /// </summary>
    public bool A()
    {
        return IsCompleted();
    }

    /// <summary>
    /// Same as GetStatusCode, typed.
    /// </summary>
    public HttpStatusCode B()
    {
        return (HttpStatusCode)statusCode;
    }

    /// <summary>
    /// The body as text; null when the request got no reply.
    /// </summary>
    public string C()
    {
        return completed ? GetContent<string>() : null;
    }

    /// <summary>
    /// Same as C.
    /// </summary>
    public string c()
    {
        return C();
    }

    /// <summary>
    /// True when the reply has a body.
    /// </summary>
    public bool d()
    {
        return completed && 0 < content.Length;
    }

    /// <summary>
    /// Same as HasError.
    /// </summary>
    public bool E()
    {
        return HasError();
    }
}
