using System.Collections.Generic;
using Sessions;

/// <summary>
/// A prompt that shows the requirements still to be met.
/// </summary>
public interface IPromptDefinition
{
    void SetRequirements(IEnumerable<RequirementNode> requirements);
}
