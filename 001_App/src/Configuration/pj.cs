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
    /// 400 to 407 carry the HTTP status codes they are named after, so such a status can be cast in
    /// directly. 401 to 403 have no member, and Unknown at 1000 lies past every status.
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
        Unknown = 1000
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
        Backward=2
    }
    /// <summary>
    /// Numbers rise with seriousness, so numeric comparison orders severities; 500 has no name.
    /// </summary>
    [Serializable]
    public enum Severity
    {
        Info=200,
        Warning=300,
        Error=400,
        Fatal=600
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
