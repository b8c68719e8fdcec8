// Stand-in for the Audio Toolkit's AudioObject: a sound that plays, by its audio ID (nothing is
// heard).
public class AudioObject
{
    public readonly string audioID;

    public AudioObject(string audioID)
    {
        this.audioID = audioID;
    }
}
