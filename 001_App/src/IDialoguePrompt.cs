using Handlers;
using Nodes;

/// <summary>
/// A prompt that shows one offer, optionally for a placed object.
/// </summary>
public interface IDialoguePrompt
{
    void SetSubject(Unit offer, QuantifiedNode target);
}
