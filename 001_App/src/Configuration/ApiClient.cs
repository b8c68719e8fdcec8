using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Behaviors;
using Logging;

namespace Configuration
{
    /// <summary>
    /// Indicates the client settings for a package header.
    /// </summary>
    public sealed class ClientOptions
    {
        /// <summary>
        /// host name
        /// </summary>
        public string HostName;

        /// <summary>
        /// application key
        /// </summary>
        public string AppId;

        /// <summary>
        /// launcher application version
        /// </summary>
        public string VersionName;

        /// <summary>
        /// launcher application version code
        /// </summary>
        public int VersionCode;

        /// <summary>
        /// user id key
        /// </summary>
        public string UserId;

        public string Region;

        /// <summary>
        /// session id key
        /// </summary>
        public string SessionId;
    }

    /// <summary>
    /// Packaging with information of package format this class is completely thread-safety.
    /// </summary>
    public sealed class ApiClient
    {
        private const bool AlwaysEncrypt = true; // パケットを必ず対称暗号化するか
        private const string ContentHeaderKey = "X-Application-Content"; // HTTPヘッダのコンテンツ差別化キー
        private readonly ClientOptions options; // キーセットの不変部分
        private readonly HttpTransport transport; // RestClient
        private readonly Serializer serializer; // Serializer
        private ApiResponse lastResponse; // RestResponse
        /// <summary>
        /// One counter shared by every send on this client. It is advanced with Interlocked because
        /// the upload worker and other callers send concurrently.
        /// </summary>
        private long packageIndex; // パケットインデックス
        private string sessionId; // 最後に作成したパッケージ文字列

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="transport">レストクライアント</param>
        /// <param name="options">クライアント設定</param>
        /// <param name="serializer">シリアライザ</param>
        public ApiClient(HttpTransport transport, ClientOptions options, Serializer serializer)
        {
            this.transport = transport;
            this.options = options;
            this.serializer = serializer;
        }

        /// <summary>
        /// Send a specified package synchronously.
        /// </summary>
        /// <param name="o">A target path.</param>
        /// <param name="p">A package sending to the server.</param>
        /// <returns>A response object sent from server that allowed to be null.</returns>
        public ApiResponse Send(String o, INamed p)
        {
            return this.SendBatch(o, new[] {p});
        }

        /// <summary>
        /// Send specified packages synchronously.
        /// </summary>
        /// <param name="o">A target path.</param>
        /// <param name="p">Packages sending to the server.</param>
        /// <returns>A response object sent from server that allowed to be null.</returns>
        public ApiResponse SendBatch(String o, INamed[] p)
        {
            // パケットを作ります。
            var q = this.BuildPackage(p);
            // Stored before the send, so SessionId reflects this request even if the transport
            // throws.
            this.SessionId = q;

            var r = transport.a<string>((o), (q));
            // Only the synchronous paths set LastResponse here. The callback paths set it in
            // OnResult.
            this.LastResponse = r;
            return r;
        }

        /// <summary>
        /// Send a specified package asynchronously.
        /// </summary>
        /// <param name="o">A target path.</param>
        /// <param name="p">A package sending to the server.</param>
        /// <param name="q">Allowed to be null.</param>
        /// <returns>An asynchronous call object.</returns>
        public ApiCall SendWithCallback(String o, INamed p, Action<ApiResult> q)
        {
            return this.SendBatchWithCallback(o, new[] {p}, q);
        }

        /// <summary>
        /// Send specified packages asynchronously.
        /// </summary>
        /// <param name="o">A target path.</param>
        /// <param name="p">Packages sending to the server.</param>
        /// <param name="q">Allowed to be null.</param>
        /// <returns>An asynchronous call object.</returns>
        public ApiCall SendBatchWithCallback(String o, INamed[] p, Action<ApiResult> q)
        {
            var r = this.BuildPackage(p);
            this.SessionId = r;
            // Delegate.Combine invokes OnResult first, so LastResponse is already updated when the
            // caller's callback runs. If q is null, Combine yields OnResult alone.
            var s = transport.A<string>((o), (r), (Action<ApiResult>)Delegate.Combine(new Action<ApiResult>(this.OnResult), (q)));
            return s;
        }

        public ApiCall SendWithCallbackOnly(String o, Action<ApiResult> p)
        {
            // Null data still builds a full package with index, time and ids. Only Data is null.
            var q = this.BuildPackage(null);
            this.SessionId = q;
            var r = transport.A<string>((o), (q), (Action<ApiResult>)Delegate.Combine(new Action<ApiResult>(this.OnResult), (p)));
            return r;
        }

        public ApiResponse SendAuthorized(String o, INamed p, Object q)
        {
            var r = this.BuildPackage(new[] {p});
            this.SessionId = r;
            var s = new HeaderCollection();
            // The package goes in a header as Base64 of its UTF-8 bytes so the body can carry q.
            // Header values cannot hold arbitrary JSON or non-ASCII text as-is.
            s.Set(Text2.Messages2.Fu(), Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(r)));
            var t = transport.B((o), new RequestBody(q, s));
            this.LastResponse = t;
            return t;
        }

        public ApiCall SendAuthorizedWithCallback(String o, INamed p, Object q, Action<ApiResult> r)
        {
            var s = this.BuildPackage(new[] {p});
            this.SessionId = s;
            var t = new HeaderCollection();
            t.Set(Text2.Messages2.Fu(), Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(s)));
            var u = transport.a((o), new RequestBody(q, t), (Action<ApiResult>)Delegate.Combine(new Action<ApiResult>(this.OnResult), (r)));
            return u;
        }

        /// <summary>
        /// Send a specified package synchronously and receive a stream.
        /// </summary>
        /// <param name="o">A target path.</param>
        /// <param name="p">A package sending to the server.</param>
        /// <returns>A response object sent from server that allowed to be null.</returns>
        public ApiResponse Download(String o, INamed p)
        {
            var q = this.BuildPackage(new[] {p});
            this.SessionId = q;
            var r = transport.a<Stream>((o), (q));
            this.LastResponse = r;
            return r;
        }

        /// <summary>
        /// Send a specified package asynchronously and receive a stream.
        /// </summary>
        /// <param name="o">A target path.</param>
        /// <param name="p">A package sending to the server.</param>
        /// <param name="q">Allowed to be null.</param>
        /// <returns>An asynchronous call object.</returns>
        public ApiCall DownloadWithCallback(String o, INamed p, Action<ApiResult> q)
        {
            var r = this.BuildPackage(new[] {p});
            this.SessionId = r;
            var s = transport.A<Stream>((o), (r), (Action<ApiResult>)Delegate.Combine(new Action<ApiResult>(this.OnResult), (q)));
            return s;
        }

        /// <summary>
        /// Builds a two-layer package. The payload is serialized to a string, that string is
        /// checksummed, and the envelope carrying it as text is serialized again. Index is an
        /// unchecked cast from long to int, so after 2147483647 packages the next index is
        /// -2147483648.
        /// </summary>
        private String BuildPackage(INamed[] o)
        {
            // パケットを作ります。
            var p = new RequestPayload
                        {
                            Index = (Int32)Interlocked.Increment(ref this.packageIndex), 
                            Timestamp = UnixTime.NowSeconds(), 
                            AppId = options.AppId, 
                            UserId = options.UserId, 
                            SessionId = options.SessionId, 
                            Host = options.HostName, 
                            Data = o
                        };

            // The checksum covers exactly this string, and Content carries the same string. Any
            // change to how the payload is serialized also changes the checksum.
            var q = serializer.Serialize(p);

            // InvariantCulture below keeps the checksum digits independent of the device locale.
            var r = new ContentEnvelope
                        {
                            VersionCode = options.VersionCode, 
                            VersionName = options.VersionName, 
                            Checksum = App.Core.Checksum.A(q).ToString(CultureInfo.InvariantCulture), 
                            Content = q
                        };

            var s = serializer.Serialize(r);
            
            return s;
        }

        private void OnResult(ApiResult o)
        {
            this.LastResponse = o.A();
        }

        #region Properties

        /// <summary>
        /// One lock guards both SessionId and LastResponse. These are written from the upload
        /// worker, from synchronous callers and from async callbacks.
        /// </summary>
        private readonly Object syncRoot = new Object(); // ロック用オブジェクト

        /// <summary>
        /// 最後に作成したパッケージ文字列を返す。
        /// </summary>
        public String SessionId
        {
            get
            {
                lock (this.syncRoot)
                    return this.sessionId;
            }
            internal set
            {
                lock (this.syncRoot)
                    this.sessionId = value;
            }
        }

        /// <summary>
        /// 最後に受信したレスポンスを返す。
        /// </summary>
        public ApiResponse LastResponse
        {
            get
            {
                lock (this.syncRoot)
                    return this.lastResponse;
            }
            internal set
            {
                lock (this.syncRoot)
                    this.lastResponse = value;
            }
        }

        #endregion
    }
}
