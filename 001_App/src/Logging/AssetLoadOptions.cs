namespace Logging
{
    using System.Collections.Generic;

    /// <summary>
    /// Called when a load job ends, with the loaded assets by name and the job's arguments.
    /// </summary>
    public delegate void AssetLoadOptions(Dictionary<string, object> assets, object[] arguments);
}
