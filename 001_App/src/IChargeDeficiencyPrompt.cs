using System.Collections.Generic;
using Handlers;

/// <summary>
/// A prompt that lists the costs the player cannot cover.
/// </summary>
public interface IChargeDeficiencyPrompt
{
    void SetEntries(ICollection<CostedNode.CostSummary> entries);
}
