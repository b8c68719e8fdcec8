// Stands in for the game's server: an HTTP server on 127.0.0.1 that answers the game's requests
// (Configuration.ApiClient through HttpTransport) and keeps what it is sent in memory. Each request
// is a POST to the path INamed.GetName() of its packet. Its body, or for an upload the Base64 of
// the "Fu" header while the body carries the file, is the envelope {"cs","vc","vn","cont"}, where
// "cont" is the JSON of {"i","t","aid","uid","sid","h","data":[packets]} and "cs" the CRC-32 of
// "cont" (App.Core.Checksum). A request whose checksum does not match is refused with 400, as is
// an upload whose file does not match its "md5". Every request but activation and event logs needs
// an account this server issued ("aid"), or it is refused with 403. The device-code login alone
// is plain text without the envelope.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace GameServer
{
    public sealed class Server
    {
        // Paths and keys are the game's hidden-string names (Text2.Messages2.X() returns "X").
        const string ActivatePath = "tA";       // ShutdownEvent: reply {"TF": new account id}
        const string PollPath = "tF";           // SessionEndEvent: reply [TimingInfo] due to the player
        const string ShareCodePath = "TZ";      // StartupEvent: reply {"gS": the player's share code}
        const string CodeOwnerPath = "tG";      // PackageEvent {"pkg"}: reply {"TG": id of the code's owner}
        const string RedeemPath = "th";         // ErrorCodeEvent {"code"}: reply [TimingInfo] granted
        const string ReportPath = "tH";         // AdvertisingEvent: reply ConnectionInfo
        const string ConnectPath = "Tz";        // AuthRequestEvent {"nw","tok","act"}: reply ResponseInfo
        const string PlayersPath = "tf";        // PagingEvent {"off","lim"}: reply [NetworkInfo]
        const string ReceiptPath = "tg";        // SignatureEvent {"pd","sig"}: reply {"gF": receipt confirmed}
        const string BackupPrefix = "te";       // ResourceEvent, te + category: upload or download a backup
        const string DeviceLoginPath = "aDt";   // the device code and id, plain text: reply {"aDu": identity token}
        static readonly string[] LogPaths = { "ta", "tB", "tb", "tC", "tc", "tD", "td", "tI", "ti" };

        const string PackageHeader = "Fu";
        const string ContentTypeHeader = "ContentTypeHeader";
        const string ConnectAction = "TN";
        /// <summary>The device-code login's network (ConfigKeys.channelKey): no social network, so
        /// no friend (the game can't fetch a profile through it).</summary>
        const string DeviceNetwork = "fA";

        /// <summary>How long an entry granted for a redeemed code lasts; the server's own choice.</summary>
        const long TimingSeconds = 7 * 24 * 3600;
        /// <summary>What such an entry grants ("tc"): layers as the game's config table writes them
        /// (type fB, quantity fb, group BS), here 10 of type 13, the currency the offer walls credit;
        /// the server's own choice.</summary>
        const string Grant = "[{\"fB\":13,\"fb\":10,\"BS\":0}]";
        const string CodeLetters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        const int CodeLength = 8;

        readonly object sync = new object();
        readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        readonly Dictionary<string, Account> codes = new Dictionary<string, Account>();
        readonly Dictionary<string, List<string>> events = new Dictionary<string, List<string>>();
        readonly Random random = new Random();
        /// <summary>The last "tid" issued: the server's time tick, as the game's packet describes it
        /// (the game loads each tid's grant once, and its config tables load under small ids).</summary>
        long lastTick;
        long deviceLogins;
        HttpListener listener;
        Thread worker;

        /// <summary>Where a line per request is written; null writes nothing.</summary>
        public TextWriter Log { get; set; }

        /// <summary>
        /// When set, the game has moved to a new app: a report is answered with protocol version -1
        /// ("b"), the version the game's migration window waits for.
        /// </summary>
        public bool AppMoved { get; set; }

        /// <summary>
        /// The client version ("cvc") a report announces when above 0; a version above the game's
        /// asks it to update (the game's ReviewGate).
        /// </summary>
        public int ClientVersion { get; set; }

        public void Start(int port)
        {
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port.ToString(CultureInfo.InvariantCulture) + "/");
            listener.Start();
            worker = new Thread(Run) { IsBackground = true, Name = "GameServer" };
            worker.Start();
        }

        public void Stop()
        {
            if (listener == null)
                return;
            listener.Close();
            worker.Join();
            listener = null;
        }

        /// <summary>The account ids issued so far.</summary>
        public IList<string> GetAccountIds()
        {
            lock (sync)
                return accounts.Keys.ToList();
        }

        /// <summary>The JSON of each packet received on an event-log path, in order.</summary>
        public IList<string> GetEvents(string path)
        {
            lock (sync)
            {
                List<string> kept;
                return events.TryGetValue(path, out kept) ? kept.ToList() : new List<string>();
            }
        }

        void Run()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (InvalidOperationException)
                {
                    return;
                }
                Handle(context);
            }
        }

        void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.TrimStart('/');
            Reply reply;
            try
            {
                reply = Answer(path, context.Request);
            }
            catch (FormatException)
            {
                reply = new Reply(400);
            }
            catch (InvalidCastException)
            {
                reply = new Reply(400);
            }
            catch (Exception e)
            {
                reply = new Reply(500);
                if (Log != null)
                    Log.WriteLine(e);
            }

            if (Log != null)
                Log.WriteLine(context.Request.HttpMethod + " /" + path + " " + reply.Status.ToString(CultureInfo.InvariantCulture) + reply.Note);

            HttpListenerResponse response = context.Response;
            try
            {
                response.StatusCode = reply.Status;
                if (reply.ContentType != null)
                    response.ContentType = reply.ContentType;
                if (reply.StoredType != null)
                    response.Headers.Add(ContentTypeHeader, reply.StoredType);
                response.ContentLength64 = reply.Body.Length;
                response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                response.Close();
            }
            catch (HttpListenerException)
            {
                // The game gave up waiting; nothing to answer.
            }
        }

        Reply Answer(string path, HttpListenerRequest request)
        {
            byte[] body;
            using (MemoryStream buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }

            if (path == DeviceLoginPath)
                lock (sync)
                    return DeviceLogin();

            // An upload carries its package in the header and the file in the body.
            string packed = request.Headers[PackageHeader];
            string envelopeText = packed != null ? Encoding.UTF8.GetString(Convert.FromBase64String(packed)) : Encoding.UTF8.GetString(body);
            Dictionary<string, object> envelope = (Dictionary<string, object>)Json.Parse(envelopeText);
            string content = Text(envelope, "cont");
            if (content == null || Text(envelope, "cs") != Crc32(content).ToString(CultureInfo.InvariantCulture))
                return new Reply(400);

            Dictionary<string, object> payload = (Dictionary<string, object>)Json.Parse(content);
            string accountId = Text(payload, "aid");
            List<object> data = Value(payload, "data") as List<object>;
            Dictionary<string, object> packet = data != null && data.Count > 0 ? (Dictionary<string, object>)data[0] : new Dictionary<string, object>();

            lock (sync)
            {
                if (path == ActivatePath)
                    return Activate();
                if (LogPaths.Contains(path))
                    return KeepEvents(path, data);

                Account account;
                if (accountId == null || !accounts.TryGetValue(accountId, out account))
                    return new Reply(403);

                switch (path)
                {
                    case PollPath:
                        return Poll(account);
                    case ShareCodePath:
                        return ShareCode(account);
                    case CodeOwnerPath:
                        return CodeOwner(Text(packet, "pkg"));
                    case RedeemPath:
                        return Redeem(account, Text(packet, "code"));
                    case ReportPath:
                        return Report(account, packet);
                    case ConnectPath:
                        return Connect(account, Text(packet, "nw"), Text(packet, "tok"), Text(packet, "act"));
                    case PlayersPath:
                        return Players(account, Number(packet, "off"), Number(packet, "lim"));
                    case ReceiptPath:
                        return Receipt();
                }
                if (path.StartsWith(BackupPrefix, StringComparison.Ordinal))
                    return packed != null ? StoreBackup(account, path, packet, body) : SendBackup(account, path, Number(packet, "val"));
                return new Reply(404);
            }
        }

        Reply Activate()
        {
            Account account = new Account { Id = Guid.NewGuid().ToString("N"), ContactId = Guid.NewGuid().ToString("N") };
            accounts.Add(account.Id, account);
            return Reply.Json(new Dictionary<string, object> { { "TF", account.Id } });
        }

        /// <summary>
        /// A device-code login. Its body should carry the code the player typed and the device id,
        /// but the game writes it with a format that is a hidden string, so every login reads the
        /// same and the server cannot tell codes apart: each login gets a new social identity.
        /// The game then connects it as its channel network, so a second login of an account
        /// already linked to an earlier identity is refused with 409 (Connect).
        /// </summary>
        Reply DeviceLogin()
        {
            return Reply.Json(new Dictionary<string, object> { { "aDu", "device-" + (++deviceLogins).ToString(CultureInfo.InvariantCulture) } });
        }

        Reply KeepEvents(string path, List<object> data)
        {
            List<string> kept;
            if (!events.TryGetValue(path, out kept))
                events.Add(path, kept = new List<string>());
            if (data != null)
                foreach (object item in data)
                    kept.Add(Json.Write(item));
            return new Reply(200);
        }

        /// <summary>The entries of the player's code being redeemed, until each expires.</summary>
        Reply Poll(Account account)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            account.Timings.RemoveAll(t => t.Expiry <= now);
            return Reply.Json(account.Timings.Select(ToJson).ToList());
        }

        Reply ShareCode(Account account)
        {
            if (account.Code == null)
            {
                string code;
                do
                {
                    char[] letters = new char[CodeLength];
                    for (int i = 0; i < letters.Length; i++)
                        letters[i] = CodeLetters[random.Next(CodeLetters.Length)];
                    code = new string(letters);
                } while (codes.ContainsKey(code));
                account.Code = code;
                codes.Add(code, account);
            }
            Reply reply = Reply.Json(new Dictionary<string, object> { { "gS", account.Code } });
            reply.Note = " share code " + account.Code;
            return reply;
        }

        Reply CodeOwner(string code)
        {
            Account owner;
            if (code == null || !codes.TryGetValue(code.ToUpperInvariant(), out owner))
                return new Reply(404);
            return Reply.Json(new Dictionary<string, object> { { "TG", owner.Id } });
        }

        /// <summary>
        /// Another player's code, redeemed once per player, grants one entry: in the reply for the
        /// redeemer and in the owner's polling. Its own code, an unknown one or one already redeemed
        /// grants nothing.
        /// </summary>
        Reply Redeem(Account account, string code)
        {
            List<object> granted = new List<object>();
            Account owner;
            if (code != null && codes.TryGetValue(code.ToUpperInvariant(), out owner) && owner != account && account.Redeemed.Add(owner.Code))
            {
                Account.Timing timing = new Account.Timing
                {
                    Expiry = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + TimingSeconds,
                    TraceId = lastTick = Math.Max(lastTick + 1, DateTime.UtcNow.Ticks),
                    Category = Grant,
                    NodeCode = Guid.NewGuid().ToString("N")
                };
                owner.Timings.Add(timing);
                granted.Add(ToJson(timing));
            }
            return Reply.Json(granted);
        }

        Reply Report(Account account, Dictionary<string, object> packet)
        {
            account.Level = Number(packet, "lv");
            account.Score = Number(packet, "sc");
            account.HitCount = Number(packet, "hc");
            account.MatchTime = Number(packet, "mt");
            account.ClientTime = Number(packet, "clt");
            account.Language = Text(packet, "lng");
            account.AdId = Text(packet, "adid");
            // ConnectionState.Active is 1.
            Dictionary<string, object> reply = new Dictionary<string, object> { { "s", 1 }, { "cid", account.ContactId } };
            if (AppMoved)
                reply["b"] = -1;
            if (ClientVersion > 0)
                reply["cvc"] = ClientVersion;
            return Reply.Json(reply);
        }

        /// <summary>
        /// The server cannot ask the network who a token belongs to, so the token stands for the
        /// social account. Connecting one already linked to another game account answers that
        /// account (the game then switches to it); an account linked to a different token on the
        /// network gets 409. Any other action unlinks the network.
        /// </summary>
        Reply Connect(Account account, string network, string token, string action)
        {
            Dictionary<string, object> reply = new Dictionary<string, object> { { "nw", network }, { "act", action } };
            if (network == null)
                return new Reply(400);
            if (action == ConnectAction)
            {
                string linked;
                if (account.Links.TryGetValue(network, out linked) && linked != token)
                {
                    reply["res"] = false;
                    return Reply.Json(reply, 409);
                }
                Account owner = accounts.Values.FirstOrDefault(a => a != account && a.Links.ContainsKey(network) && a.Links[network] == token);
                if (owner == null)
                {
                    owner = account;
                    account.Links[network] = token;
                }
                reply["res"] = true;
                reply["aid"] = owner.Id;
                reply["cid"] = owner.ContactId;
                return Reply.Json(reply);
            }
            account.Links.Remove(network);
            reply["res"] = true;
            reply["aid"] = account.Id;
            reply["cid"] = account.ContactId;
            return Reply.Json(reply);
        }

        /// <summary>
        /// The other players with a social network link, one entry per link, highest level first,
        /// from offset; limit 0 means all.
        /// </summary>
        Reply Players(Account account, long offset, long limit)
        {
            IEnumerable<Dictionary<string, object>> players = accounts.Values
                .Where(a => a != account)
                .OrderByDescending(a => a.Level)
                .SelectMany(a => a.Links.Where(link => link.Key != DeviceNetwork).Select(link => new Dictionary<string, object>
                {
                    { "nw", link.Key }, { "nid", link.Value }, { "cid", a.ContactId }, { "lv", a.Level }
                }))
                .Skip((int)Math.Max(0, offset));
            if (limit > 0)
                players = players.Take((int)limit);
            return Reply.Json(players.ToList());
        }

        /// <summary>
        /// The server holds no store key to check a receipt's signature with, so it confirms none:
        /// nothing is delivered.
        /// </summary>
        Reply Receipt()
        {
            return Reply.Json(new Dictionary<string, object> { { "gF", false } });
        }

        Reply StoreBackup(Account account, string path, Dictionary<string, object> packet, byte[] file)
        {
            string md5 = Text(packet, "md5");
            if (md5 == null || !string.Equals(md5, Md5(file), StringComparison.OrdinalIgnoreCase))
                return new Reply(400);
            account.Backups[path] = new Account.Backup { Content = file, Md5 = md5, Version = Number(packet, "val"), ContentType = Text(packet, "nfo") };
            return new Reply(200);
        }

        /// <summary>The backup kept under the path; version 0 asks for whatever is kept.</summary>
        Reply SendBackup(Account account, string path, long version)
        {
            Account.Backup backup;
            if (!account.Backups.TryGetValue(path, out backup) || (version != 0 && version != backup.Version))
                return new Reply(404);
            return new Reply(200) { Body = backup.Content, ContentType = "application/octet-stream", StoredType = backup.ContentType };
        }

        static Dictionary<string, object> ToJson(Account.Timing timing)
        {
            return new Dictionary<string, object> { { "ex", timing.Expiry }, { "tid", timing.TraceId }, { "tc", timing.Category }, { "nc", timing.NodeCode } };
        }

        static object Value(Dictionary<string, object> members, string key)
        {
            object value;
            return members.TryGetValue(key, out value) ? value : null;
        }

        static string Text(Dictionary<string, object> members, string key)
        {
            return Value(members, key) as string;
        }

        static long Number(Dictionary<string, object> members, string key)
        {
            object value = Value(members, key);
            return value == null ? 0L : Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }

        /// <summary>CRC-32 (reflected 0xEDB88320) of the UTF-8 text, as App.Core.Checksum.A(string).</summary>
        static uint Crc32(string text)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(text))
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1u) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return ~crc;
        }

        /// <summary>MD5 as hex digits, as App.Core.Checksum.Compute.</summary>
        static string Md5(byte[] file)
        {
            using (MD5 md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(file)).Replace("-", string.Empty);
        }

        sealed class Reply
        {
            public readonly int Status;
            public byte[] Body = new byte[0];
            public string ContentType;
            public string StoredType;
            /// <summary>What the request's log line adds (a share code the player sees in the game).</summary>
            public string Note = "";

            public Reply(int status)
            {
                Status = status;
            }

            public static Reply Json(object value, int status = 200)
            {
                return new Reply(status) { Body = Encoding.UTF8.GetBytes(GameServer.Json.Write(value)), ContentType = "application/json; charset=utf-8" };
            }
        }
    }
}
