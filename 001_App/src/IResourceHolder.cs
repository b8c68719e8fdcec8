using System.Collections.Generic;

/// <summary>
/// A prompt that shows values looked up by key.
/// </summary>
public interface IResourceHolder
{
    void SetResources(IDictionary<string, object> resources);
}
