// Stands in for the native Google Play Games connection that GoogleCloudStore saves through (the
// factory A() hands out the platform's client). It is part of App because the client is the
// project's Networking.IConnectionClient. There is no Google Play Games service here: the client
// never connects (Connect answers false, IsOpen stays false), every request with a callback is
// answered false, and nothing is stored or published.
using System;

namespace Networking
{
    public static class NativeStoreFactory
    {
        public static IConnectionClient A()
        {
            return new OfflineClient();
        }

        private sealed class OfflineClient : IConnectionClient
        {
            public void Connect(Action<bool> callback, bool reconnect) { if (callback != null) callback(false); }
            public bool IsOpen() { return false; }
            public void Disconnect() { }
            public string GetHost() { return null; }
            public string GetSessionId() { return null; }
            public Channel Open(string address) { return new Channel(); }
            public void Send(string message, Action<bool> callback) { if (callback != null) callback(false); }
            public void Receive(string message, Action<bool> callback) { if (callback != null) callback(false); }
            public void SendWithRetry(string message, int retries, Action<bool> callback) { if (callback != null) callback(false); }
            public void Clear() { }
            public void Remove(string key) { }
            public void SendWithTimeout(string message, long timeout, Action<bool> callback) { if (callback != null) callback(false); }
            public void SetFilter(IFilter filter) { }
            public void Subscribe(int channel, Hud.INativeCallback callback) { }
            public void Publish(int channel, byte[] payload, Hud.INativeCallback callback) { }
            public IPacketStream GetQueue() { return null; }
            public IRequestClient GetStatus() { return null; }
            public void SetCallback(ResponseHandler handler) { }
        }
    }
}
