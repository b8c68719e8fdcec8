// Stands in for the GAN tracker's static context (the vendored part is Networking/ApiClient.cs and
// TargetingRequest.cs; Nodes/UnityTracker reaches the event and item trackers through B(), whose
// names were obfuscated). Settings keep their defaults, since nothing configures them here; the
// log goes to the engine's Debug; routines run on one hidden MonoBehaviour. There is no service
// here: the offline queue and the trackers record nothing.
using System;
using System.Collections;
using UnityEngine;

namespace Networking
{
    public static class HostContext
    {
        private static readonly HostSettings settings = new HostSettings();
        private static readonly HostServices services = new HostServices();
        private static readonly HostTrackers trackers = new HostTrackers();
        private static MonoBehaviour routineHost;

        public static HostSettings GetSettings()
        {
            return settings;
        }

        public static HostServices GetServices()
        {
            return services;
        }

        public static HostTrackers B()
        {
            return trackers;
        }

        public static void Log(string message)
        {
            Debug.Log(message);
        }

        public static void LogError(string message)
        {
            Debug.LogError(message);
        }

        public static void ReportError(string message)
        {
            Debug.LogError(message);
        }

        /// <summary>The host object is made on the first call and kept across scenes.</summary>
        public static void StartRoutine(IEnumerator routine)
        {
            if (routineHost == null)
            {
                GameObject host = new GameObject("HostContext");
                UnityEngine.Object.DontDestroyOnLoad(host);
                routineHost = host.AddComponent<RoutineHost>();
            }
            routineHost.StartCoroutine(routine);
        }

        public sealed class HostSettings
        {
            public string EngineVersion = string.Empty;
            public bool LoggingEnabled;
            public bool StaggerFlag;
            public bool LogToFile;
        }

        public sealed class HostServices
        {
            public readonly HostIdentity Identity = new HostIdentity();
            public readonly HostOfflineQueue OfflineQueue = new HostOfflineQueue();
        }

        /// <summary>The client id is made once per run; the device id is the engine's.</summary>
        public sealed class HostIdentity
        {
            private readonly string clientId = Guid.NewGuid().ToString();

            public string GetClientId()
            {
                return clientId;
            }

            public string GetDeviceId()
            {
                return SystemInfo.deviceUniqueIdentifier;
            }
        }

        public sealed class HostOfflineQueue
        {
            public void Enqueue(string payload, ApiClient.EndpointKind kind)
            {
            }
        }

        /// <summary>aZn tracks events, aZO items.</summary>
        public sealed class HostTrackers
        {
            public readonly EventTracker aZn = new EventTracker();
            public readonly ItemTracker aZO = new ItemTracker();
        }

        public sealed class EventTracker
        {
            public void A(string eventName)
            {
            }

            public void A(string eventName, float value)
            {
            }
        }

        public sealed class ItemTracker
        {
            public void A(string itemName, string category, int amount)
            {
            }
        }

        private sealed class RoutineHost : MonoBehaviour
        {
        }
    }
}
