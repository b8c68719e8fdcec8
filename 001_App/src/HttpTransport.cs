using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Sends HTTP requests to paths under one server address. The plain calls block until the reply
/// (or the policy's timeout) and return it; the calls with a callback send on a worker thread and
/// hand the result to the callback there. A request that fails to get a reply comes back as a
/// response that is not completed. T names the content the caller reads from the reply.
/// </summary>
public sealed class HttpTransport
{
    static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

    readonly IRequestTransport policy;
    readonly Uri serverUri;

    public HttpTransport(IRequestTransport policy, Uri serverUri)
    {
        this.policy = policy;
        this.serverUri = serverUri;
    }

    /// <summary>
    /// Posts a text body and waits for the reply.
    /// </summary>
    public ApiResponse a<T>(string path, string body)
    {
        return Send(HttpMethod.Post, path, new RequestBody(body, null), CancellationToken.None);
    }

    /// <summary>
    /// Gets the path, formatted with args, and waits for the reply.
    /// </summary>
    public ApiResponse A<T>(string path, params object[] args)
    {
        return Send(HttpMethod.Get, Format(path, args), null, CancellationToken.None);
    }

    /// <summary>
    /// Posts a text body to the path, formatted with args, and calls back with the reply.
    /// </summary>
    public ApiCall A<T>(string path, string body, Action<ApiResult> callback, params object[] args)
    {
        return SendAsync(HttpMethod.Post, Format(path, args), new RequestBody(body, null), callback);
    }

    /// <summary>
    /// Posts a body with its headers and waits for the reply.
    /// </summary>
    public ApiResponse B(string path, RequestBody body)
    {
        return Send(HttpMethod.Post, path, body, CancellationToken.None);
    }

    /// <summary>
    /// Posts a body with its headers and calls back with the reply.
    /// </summary>
    public ApiCall a(string path, RequestBody body, Action<ApiResult> callback)
    {
        return SendAsync(HttpMethod.Post, path, body, callback);
    }

    /// <summary>
    /// Gets the path formatted with args. An Action&lt;ApiResult&gt; among the args gets the reply.
    /// </summary>
    public ApiCall Get<T>(string path, params object[] args)
    {
        return SendAsync(HttpMethod.Get, Format(path, args), null, FindCallback(args));
    }

    /// <summary>
    /// Posts a text body to the path formatted with args. An Action&lt;ApiResult&gt; among the args
    /// gets the reply.
    /// </summary>
    public ApiCall Post<T>(string path, string body, params object[] args)
    {
        return SendAsync(HttpMethod.Post, Format(path, args), new RequestBody(body, null), FindCallback(args));
    }

    ApiCall SendAsync(HttpMethod method, string path, RequestBody body, Action<ApiResult> callback)
    {
        ApiCall call = new ApiCall();

        Task.Run(() =>
        {
            ApiResponse response = Send(method, path, body, call.Token);
            if (null != callback)
                callback(new ApiResult(call, response, call.IsCancelled));
        });

        return call;
    }

    ApiResponse Send(HttpMethod method, string path, RequestBody body, CancellationToken cancel)
    {
        try
        {
            using (HttpRequestMessage request = new HttpRequestMessage(method, Resolve(path)))
            using (CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(cancel))
            {
                foreach (KeyValuePair<string, string> header in policy.Headers())
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);

                if (null != body)
                {
                    request.Content = CreateContent(body.Content);
                    foreach (KeyValuePair<string, string> header in body.Headers.All())
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }

                if (0 < policy.A())
                    timeout.CancelAfter(policy.A());

                using (HttpResponseMessage reply = client.SendAsync(request, timeout.Token).GetAwaiter().GetResult())
                {
                    HeaderCollection headers = new HeaderCollection();
                    foreach (KeyValuePair<string, IEnumerable<string>> header in reply.Headers)
                        headers.Set(header.Key, string.Join(",", header.Value));
                    foreach (KeyValuePair<string, IEnumerable<string>> header in reply.Content.Headers)
                        headers.Set(header.Key, string.Join(",", header.Value));

                    byte[] content = reply.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    return new ApiResponse((int)reply.StatusCode, content, headers);
                }
            }
        }
        catch (Exception e)
        {
            return new ApiResponse(e);
        }
    }

    static HttpContent CreateContent(object content)
    {
        byte[] bytes = content as byte[];
        if (null != bytes)
            return new ByteArrayContent(bytes);

        return new StringContent(null == content ? string.Empty : Convert.ToString(content, CultureInfo.InvariantCulture), Encoding.UTF8, "application/json");
    }

    Uri Resolve(string path)
    {
        return new Uri(serverUri.ToString().TrimEnd('/') + "/" + (path ?? string.Empty).TrimStart('/'));
    }

    static string Format(string path, object[] args)
    {
        return null == args || 0 == args.Length ? path : string.Format(CultureInfo.InvariantCulture, path, args);
    }

    static Action<ApiResult> FindCallback(object[] args)
    {
        if (null != args)
        {
            foreach (object arg in args)
            {
                Action<ApiResult> callback = arg as Action<ApiResult>;
                if (null != callback)
                    return callback;
            }
        }
        return null;
    }
}
