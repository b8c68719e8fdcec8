/*
 * Declares networking contracts: a connection client that sends and receives messages, publishes
 * byte payloads on numbered channels and hands out its packet stream and request client, a request
 * client whose callbacks each take a bool first, a payload writer, a packet stream, and delegates
 * for responses, byte filtering and results.
 */
using System;
using System.Collections.Generic;
namespace Networking
{
    /// <summary>
    /// A value type of four uint fields, so assignment copies all four and default leaves each at
    /// 0.
    /// </summary>
    internal struct Vector3Cell
    {
        public uint X;
        public uint Y;
        public uint Z;
        public uint W;
    }
    public interface IConnectionClient
    {
        void Connect(Action<bool> callback, bool reconnect);
        bool IsOpen();
        void Disconnect();
        string GetHost();
        string GetSessionId();
        Channel Open(string address);
        void Send(string message, Action<bool> callback);
        void Receive(string message, Action<bool> callback);
        void SendWithRetry(string message, int retries, Action<bool> callback);
        void Clear();
        void Remove(string key);
        void SendWithTimeout(string message, long timeout, Action<bool> callback);
        void SetFilter(IFilter filter);
        void Subscribe(int channel, Hud.INativeCallback callback);
        void Publish(int channel, byte[] payload, Hud.INativeCallback callback);
        /// <summary>
        /// GetQueue and GetStatus hand out the client's IPacketStream and IRequestClient, so a
        /// caller holding the connection reaches both.
        /// </summary>
        IPacketStream GetQueue();
        IRequestClient GetStatus();
        void SetCallback(ResponseHandler handler);
    }
    public delegate void ResponseHandler(ResponseData response, bool success);
    public interface IRequestClient
    {
        void Request(int first, int second, int third, Action<bool, ResultData> callback);
        void Retry(int first, int second, int third, Action<bool, ResultData> callback);
        void Fetch(Action<bool, ResultData> callback);
        void Check(string key, Action<bool, ResultData> callback);
        void SetHandler(IResultHandler handler);
        void Upload(string key, byte[] data, string contentType, Action<bool> callback);
        int GetCount();
        void UploadWith(string key, byte[] data, UploadOptions options, Action<bool> callback);
        /// <summary>
        /// Check and Resume each come in two overloads differing only in the callback; a lambda
        /// with one parameter binds to Action&lt;bool&gt;, one with two to Action&lt;bool,
        /// ResultData&gt;.
        /// </summary>
        void Check(string key, Action<bool> callback);
        void Resume(string key, Action<bool> callback);
        void Copy(string source, string destination, Action<bool> callback);
        void Move(string key, Action<bool> callback);
        void Resume(string key, Action<bool, ResultData> callback);
        void Cancel(string key);
    }
    public interface IPayloadWriter
    {
        void WriteFloat(float value);
        void WriteFlag(bool value);
        void Flush();
        void WriteLines(string[] lines);
        void AppendLines(string[] lines);
        void WriteRecord(bool compressed, string name, byte[] data);
    }
    /// <summary>
    /// A delegate, so any method or lambda of shape (bool, byte[]) to byte[] can be passed to
    /// SetFilter.
    /// </summary>
    public delegate byte[] IFilter(bool encode, byte[] data);
    public interface IPacketStream
    {
        void Write(int first, int second, int third, IPayloadWriter writer);
        void WriteAt(int first, int second, int third, IPayloadWriter writer);
        void Append(IPayloadWriter writer);
        void WriteNamed(string name, IPayloadWriter writer);
        void WriteBytes(bool compressed, byte[] data);
        /// <summary>
        /// The Range overloads take an offset and count so a caller can name a slice of data rather
        /// than pass a separate array.
        /// </summary>
        void WriteBytesRange(bool compressed, byte[] data, int offset, int count);
        void WriteEntry(bool compressed, string name, byte[] data);
        void WriteEntryRange(bool compressed, string name, byte[] data, int offset, int count);
        List<Packet> ReadAll();
        Packet ReadNext();
        Packet ReadNamed(string name);
        void Seek();
        bool IsEnd();
        void Skip(string name);
    }
    /// <summary>
    /// Same shape as ResponseHandler but over ResultData; IRequestClient.SetHandler takes one.
    /// </summary>
    public delegate void IResultHandler(ResultData result, bool success);
}
