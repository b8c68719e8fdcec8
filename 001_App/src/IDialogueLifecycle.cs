using Core;

/// <summary>
/// A dialogue that receives the parameters its window was opened with.
/// </summary>
public interface IDialogueLifecycle
{
    void Configure(PropertyBag parameters);
}
