// Stands in for the GAN tracker's Tracker (the vendored part is Networking/ApiClient.cs and
// TargetingRequest.cs): Track sends a record of parameters to an endpoint. It is part of App
// because it takes the project's ApiClient.EndpointKind. There is no service here: it records
// nothing.
using System.Collections;

namespace Networking
{
    public static class Tracker
    {
        public static void Track(Hashtable parameters, ApiClient.EndpointKind kind, bool isBackground)
        {
        }
    }
}
