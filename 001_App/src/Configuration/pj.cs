using System;
using Logging;
namespace Configuration
{
    public interface IAudioSource
    {
        Core.ObjectContext GetClip();
        CacheStore GetMixer();
        uint GetVolume();
        bool IsMuted();
        bool IsPlaying();
        void Play();

    }
    /// <summary>
    /// Members named after HTTP statuses carry those codes (200, 400, 401, 404 to 407, 409, 500),
    /// so such a status can be cast in directly; 402 and 403 have no member. Unknown at 1000 lies
    /// past every status. nt, a server request that succeeded, is None (0, what the callers test
    /// for); nu, a social connect answered with another account, is Success; nw, a social connect
    /// refused with 409, is Conflict. The other members stay out of the HTTP range.
    /// </summary>
    [Serializable]
    public enum EventKind
    {
        None = 0,
        Started = 1,
        Progress = 2,
        Completed = 3,
        BadRequest = 400,
        NotFound = 404,
        MethodNotAllowed = 405,
        NotAcceptable = 406,
        ProxyAuthenticationRequired = 407,
        Unknown = 1000,
        Success = 200,
        Unauthorized = 401,
        Conflict = 409,
        InternalServerError = 500,
        Error = 1001,
        Failed = 1002,
        nt = None,
        nU = 5,
        nu = Success,
        nV = 7,
        nv = 8,
        nw = Conflict,
        nX = 10,
        nx = 11,
        nY = 12
    }
    public interface IStringMatcher
    {
        bool Matches(string InstanceURL, string DatabaseUID);
        string Normalize(string DatabaseUID);
        bool IsEmpty();
        void Clear();
    }
    public enum Direction2
    {
        None=0,
        Forward=1,
        Backward=2,
        oD=3,
        os=4,
        ot=5
    }
    /// <summary>
    /// Numbers rise with seriousness, so numeric comparison orders severities.
    /// </summary>
    [Serializable]
    public enum Severity
    {
        Info=200,
        Warning=300,
        Error=400,
        Fatal=600,
        of=100,
        Accepted=110,
        oH=150,
        High=350,
        og=500
    }
    public interface INamed
    {
        string GetName();
    }
    public interface IPlayerController
    {
        bool IsReady();
        string GetState();
        bool Pause();
        bool Resume();
        void Subscribe(Action<Severity, string> callback);
        void Dispatch(Action<Severity> callback, LocalizedStrings pull);
        void DispatchTo(Action<Severity> callback, LocalizedText api);
        void Execute(Action<Severity, IPlayerInfo> callback, string uniqueId, Common2.CallbackContext CapabilityVersion);
        void Stop();
    }
    public interface IPlayerInfo
    {
        string GetName();
        string GetTag();
        string GetTitle();
        string GetCaption();
        Direction2 GetRole();
        object GetPayload();
        long GetTotal();
    }
    public interface IValueSink
    {
        void WriteText(string dbuid);
        void WriteNumber(long updatetimeinmillisecond);
    }
}
