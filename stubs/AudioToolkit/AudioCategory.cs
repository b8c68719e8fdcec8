// Stand-in for the Audio Toolkit's AudioCategory: a named group of sounds and its volume.
[System.Serializable]
public class AudioCategory
{
    public string Name;
    public float Volume = 1f;
}
