namespace Game2
{
    /// <summary>
    /// Sound and music playback (AudioServiceAdapter). A(id) plays a sound, Play() the music
    /// playlist; volumes are set per category.
    /// </summary>
    public interface GJ
    {
        void A(string id);
        void Play();
        void StopAll();
        bool IsPlaying();
        void SetVolume(string category, float volume);
    }
}
