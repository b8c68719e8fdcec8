/*
 * Declares a disposable HTTP response that yields its status code and body, and a disposable
 * stream reader reporting length, open state, encoding options, block reads, line reads and
 * progress.
 */
using Logging;
using App.Threading;
using System;
using System.Net;
namespace App.Threading
{
    public interface IHttpResponse : IResponseBase, System.IDisposable
    {
        HttpStatusCode GetStatusCode();
        string GetBody();
        void Close();
    }
    public interface IStreamReader : IDeliverable, System.IDisposable
    {
        IJobManager GetSource();
        long GetLength();
        bool IsOpen();
        AssetLoadOptions GetEncoding();
        void SetEncoding(AssetLoadOptions options);
        object[] ReadBlock();
        float GetProgress();
        void Dispose2();
        bool ReadLine(bool force = false);
    }
}
