using System;

namespace Configuration
{
    /// <summary>
    /// Indicates the information to packaging.
    /// </summary>
    public struct ContentEnvelope : ICloneable
    {
        /// <summary>
        /// Checksum string of the packaged content.
        /// </summary>
        [Behaviors.JsonMember("cs")]
        public string Checksum;

        /// <summary>
        /// Client version code as integer
        /// </summary>
        [Behaviors.JsonMember("vc")]
        public int VersionCode;

        /// <summary>
        /// Client version name as string
        /// </summary>
        [Behaviors.JsonMember("vn")]
        public string VersionName;
        
        /// <summary>
        /// Serialized package string.
        /// </summary>
        [Behaviors.JsonMember("cont")]
        public string Content;

        #region Shallow copy

        /// <summary>
        /// Creates a shallow copy of the current instance.
        /// </summary>
        /// <returns>Shallow copy of current instance instance.</returns>
        public Object Clone()
        {
            // MemberwiseClone on a struct returns a boxed copy. The string fields are shared, but
            // strings are immutable, so the copy behaves independently.
            return this.MemberwiseClone();
        }

        #endregion
    }

    /// <summary>
    /// Indicates the information of package format.
    /// </summary>
    public struct RequestPayload : ICloneable
    {
        /// <summary>
        /// Package index.
        /// </summary>
        [Behaviors.JsonMember("i")]
        public int Index;

        /// <summary>
        /// Request time in unix seconds.
        /// </summary>
        [Behaviors.JsonMember("t")]
        public int Timestamp;

        /// <summary>
        /// Application key id.
        /// </summary>
        [Behaviors.JsonMember("aid")]
        public string AppId;

        /// <summary>
        /// User key id.
        /// </summary>
        [Behaviors.JsonMember("uid")]
        public string UserId;

        /// <summary>
        /// GameSession key id.
        /// </summary>
        [Behaviors.JsonMember("sid")]
        public string SessionId;

        /// <summary>
        /// Host name.
        /// </summary>
        [Behaviors.JsonMember("h")]
        public string Host;

        /// <summary>
        /// Actual packages to be sent. Allowed to be null.
        /// </summary>
        [Behaviors.JsonMember("data")]
        public INamed[] Data;

        #region Shallow copy

        /// <summary>
        /// Creates a shallow copy of the current instance.
        /// </summary>
        /// <returns>Shallow copy of current instance instance.</returns>
        public Object Clone()
        {
            // Data is copied by reference. The clone and the original share one array, so changing
            // an element through either one shows in both.
            return this.MemberwiseClone();
        }

        #endregion
    }
    
    /// <summary>
    /// kvp의 react 결과 패킷
    /// </summary>
    public sealed class ResponseInfo
    {
        /// <summary>
        /// These fields are written only through the private setters, so once an instance is
        /// filled, other code cannot change it.
        /// </summary>
        private String network; // network model
        private String appId; // aid
        private String clientId; // cid
        private String action; // action
        /// <summary>
        /// Defaults to false, so a response without "res" reads as failure.
        /// </summary>
        private Boolean success;

        /// <summary>
        /// 결과
        /// </summary>
        [Behaviors.JsonMember("res")]
        public Boolean Success
        {
            get { return this.success; }
            private set { this.success = value; }
        }

        /// <summary>
        /// network model
        /// </summary>
        [Behaviors.JsonMember("nw")]
        public String Network
        {
            get { return this.network; }
            private set { this.network = value; }
        }

        /// <summary>
        /// aid
        /// </summary>
        [Behaviors.JsonMember("aid")]
        public String AppId
        {
            get { return this.appId; }
            private set { this.appId = value; }
        }

        /// <summary>
        /// cid
        /// </summary>
        [Behaviors.JsonMember("cid")]
        public String ClientId
        {
            get { return this.clientId; }
            private set { this.clientId = value; }
        }

        /// <summary>
        /// action
        /// </summary>
        [Behaviors.JsonMember("act")]
        public String Action
        {
            get { return this.action; }
            private set { this.action = value; }
        }
    }

    /// <summary>
    /// kvp의 pong 결과 패킷
    /// </summary>
    public sealed class TimingInfo
    {
        /// <summary>
        /// The attribute sits on the field rather than on a property. This raw value is the only
        /// serialized expiry.
        /// </summary>
        [Behaviors.JsonMember("ex")]
        private Int32 expirySeconds;
        private Int64 traceId;
        private Int64 expiryTicks;
        private String nodeCode;
        private String traceCategory;

        /// <summary>
        /// 서버의 최신 타임틱
        /// </summary>
        [Behaviors.JsonMember("tid")]
        public Int64 TraceId
        {
            get { return this.traceId; }
            private set { this.traceId = value; }
        }

        /// <summary>
        /// Has no JsonMember key; the value is derived from expirySeconds on first read.
        /// </summary>
        public Int64 ExpiryTicks
        {
            get
            {
                // Zero marks the value as not yet computed. Once computed it is cached. If
                // expirySeconds is zero or negative, 0 is returned on every read.
                if (0L == this.expiryTicks && 0 < this.expirySeconds)
                    this.expiryTicks = Behaviors.UnixTime.FromUnixSeconds(this.expirySeconds).Ticks;
                return this.expiryTicks;
            }
        }

        /// <summary>
        /// 서버 Core세대
        /// </summary>
        [Behaviors.JsonMember("tc")]
        public String TraceCategory
        {
            get { return this.traceCategory; }
            private set { this.traceCategory = value; }
        }

        /// <summary>
        /// 서버 서비스 년월 문자열
        /// </summary>
        [Behaviors.JsonMember("nc")]
        public String NodeCode
        {
            get { return this.nodeCode; }
            private set { this.nodeCode = value; }
        }
    }

    /// <summary>
    /// kvp open session 패킷
    /// </summary>
    public sealed class NetworkInfo
    {
        /// <summary>
        /// Same read-only pattern as ResponseInfo: values are set only through the private setters.
        /// </summary>
        private String networkName; // network model
        private String networkId; // nid
        private String clientId; // cid
        /// <summary>
        /// Defaults to false, and level to 0, when their keys are absent.
        /// </summary>
        private Boolean isOnline;
        private Int64 level;

        /// <summary>
        /// network model
        /// </summary>
        [Behaviors.JsonMember("nw")]
        public String NetworkName
        {
            get { return this.networkName; }
            private set { this.networkName = value; }
        }

        /// <summary>
        /// nid
        /// </summary>
        [Behaviors.JsonMember("nid")]
        public String NetworkId
        {
            get { return this.networkId; }
            private set { this.networkId = value; }
        }

        /// <summary>
        /// cid
        /// </summary>
        [Behaviors.JsonMember("cid")]
        public String ClientId
        {
            get { return this.clientId; }
            private set { this.clientId = value; }
        }

        /// <summary>
        /// 결제 테스트 서버 여부
        /// </summary>
        [Behaviors.JsonMember("on")]
        public Boolean IsOnline
        {
            get { return this.isOnline; }
            private set { this.isOnline = value; }
        }

        /// <summary>
        /// 우선 갱신 시간
        /// </summary>
        [Behaviors.JsonMember("lv")]
        public Int64 Level
        {
            get { return this.level; }
            private set { this.level = value; }
        }
    }

    /// <summary>
    /// kvp close session 패킷
    /// </summary>
    public sealed class ConnectionInfo
    {
        /// <summary>
        /// 서버상태
        /// </summary>
        public enum ConnectionState
        {
            /// <summary>
            /// Keep these numbers stable. Failure states are negative and Idle is 0.
            /// </summary>
            Cancelled = -2, 
            Failed = -1, 
            Idle = 0, 
            Active = 1
        }

        /// <summary>
        /// If "s" is absent, State stays Idle, the enum's zero value.
        /// </summary>
        private ConnectionState state;
        private Int32 bitrate;
        private Int32 contentVersion;
        private String sourceUri;
        private String fallbackUri;
        private String clientId;
        private String countryCode;
        
        /// <summary>
        /// 서버 상태
        /// </summary>
        [Behaviors.JsonMember("s")]
        public ConnectionState State
        {
            get { return this.state; }
            private set { this.state = value; }
        }

        /// <summary>
        /// 클라이언트가 사용해야 하는 프로토콜 버전 값
        /// 버전값이 일치하여야 정상 업데이트가 되었다 판정
        /// </summary>
        [Behaviors.JsonMember("b")]
        public Int32 Bitrate
        {
            get { return this.bitrate; }
            private set { this.bitrate = value; }
        }

        /// <summary>
        /// 클라이언트의 버전값
        /// </summary>
        [Behaviors.JsonMember("cvc")]
        public Int32 ContentVersion
        {
            get { return this.contentVersion; }
            private set { this.contentVersion = value; }
        }

        /// <summary>
        /// 업데이트 서버 URL
        /// </summary>
        [Behaviors.JsonMember("suri")]
        public String SourceUri
        {
            get { return this.sourceUri; }
            private set { this.sourceUri = value; }
        }

        /// <summary>
        /// 프로토콜 업데이트 파일 URL
        /// </summary>
        [Behaviors.JsonMember("furi")]
        public String FallbackUri
        {
            get { return this.fallbackUri; }
            private set { this.fallbackUri = value; }
        }
        /// <summary>
        /// 캠페인 아이디
        /// </summary>
        [Behaviors.JsonMember("cid")]
        public String ClientId
        {
            get { return this.clientId; }
            private set { this.clientId = value; }
        }

        /// <summary>
        /// 통신 문제가 생겼을 때 표시할 문구
        /// </summary>
        [Behaviors.JsonMember("cc")]
        public String CountryCode
        {
            get { return this.countryCode; }
            private set { this.countryCode = value; }
        }
    }

    /// <summary>
    /// Arguments for a package sending event.
    /// </summary>
    public sealed class ContextInfo
    {
        #region Property

        /// <summary>
        /// A source object for a package sending.
        /// </summary>
        public readonly Life.Model.Setting Config;

        /// <summary>
        /// A request state of a package sending.
        /// </summary>
        public readonly ContextKind Kind;

        /// <summary>
        /// A content type of a package. this value exists only <see cref="ContextKind.Primary"/>.
        /// </summary>
        public readonly ContextStatus Status;

        /// <summary>
        /// A serializable implementation for a package sending.
        /// </summary>
        public readonly Object Payload;

        /// <summary>
        /// A response object from the server. this value exists only <see cref="ContextStatus.Running"/> and <see cref="ContextStatus.Failed"/>. allowed to be null even that has existed.
        /// </summary>
        public readonly String Label;

        #endregion

        #region static Member

        /// <summary>
        /// 요청의 상태.
        /// </summary>
        [Serializable]
        public enum ContextKind
        {
            #region Enumeration values

            /// <summary>
            /// 패킷의 요청만 완료 됨.
            /// </summary>
            None = 0, 

            /// <summary>
            /// 패킷의 작성 예약까지 완료 됨.
            /// </summary>
            Primary = 1, 

            #endregion
        }

        /// <summary>
        /// The enumeration indicates a content type of a package.
        /// </summary>
        [Serializable]
        public enum ContextStatus
        {
            #region Enumeration values

            /// <summary>
            /// A channel object
            /// </summary>
            Pending = 0, 

            Running = 1, 

            Done = 2, 

            Failed = 3, 

            #endregion
        }

        #endregion

        /// <summary>
        /// .ctor
        /// NetworkManager에서 관리
        /// </summary>
        /// <param name="config">송신 대상</param>
        /// <param name="kind">송신 요청 상태</param>
        /// <param name="status">컨텐츠 구분</param>
        /// <param name="payload">컨텐츠 데이터</param>
        /// <param name="label">반응</param>
        public ContextInfo(Life.Model.Setting config, ContextKind kind, ContextStatus status, Object payload, String label = null)
        {
            // References are stored as given, with no checks. The fields are readonly, but the
            // object behind Payload can still change.
            this.Config = config;
            this.Kind = kind;
            this.Status = status;
            this.Payload = payload;
            this.Label = label;
        }
    }
}
