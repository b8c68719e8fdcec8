// Stand-in for the Audio Toolkit's AudioController: silent. It keeps its categories and which
// playlist music is on; nothing is heard.
public class AudioController : SingletonMonoBehaviour<AudioController>
{
    public AudioCategory[] AudioCategories = new AudioCategory[0];
    public string[] musicPlaylist = new string[0];

    private AudioObject currentMusic;

    /// <summary>Plays the sound of the ID; null without a controller in the scene.</summary>
    public static AudioObject Play(string audioID)
    {
        return DoesInstanceExist() != null ? new AudioObject(audioID) : null;
    }

    /// <summary>Starts the playlist's first track as the music; null when the playlist is empty.</summary>
    public static AudioObject PlayMusicPlaylist()
    {
        AudioController c = DoesInstanceExist();
        if (c == null || c.musicPlaylist.Length == 0) return null;
        c.currentMusic = new AudioObject(c.musicPlaylist[0]);
        return c.currentMusic;
    }

    public static void StopMusic()
    {
        AudioController c = DoesInstanceExist();
        if (c != null) c.currentMusic = null;
    }

    public static void StopAll()
    {
        StopMusic();
    }

    /// <summary>The music that plays, or null.</summary>
    public static AudioObject GetCurrentMusic()
    {
        AudioController c = DoesInstanceExist();
        return c != null ? c.currentMusic : null;
    }

    /// <summary>The category of the name, or null.</summary>
    public static AudioCategory GetCategory(string name)
    {
        AudioController c = DoesInstanceExist();
        if (c == null) return null;
        foreach (AudioCategory category in c.AudioCategories)
        {
            if (category != null && category.Name == name) return category;
        }
        return null;
    }
}
