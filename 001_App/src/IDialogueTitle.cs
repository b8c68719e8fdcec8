/// <summary>
/// A prompt that receives its title key before it is loaded; the key also names its icons.
/// </summary>
public interface IDialogueTitle
{
    void SetTitle(string title);
}
