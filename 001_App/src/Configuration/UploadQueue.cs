/*
 * Collects outgoing packets by name and sends them from a low-priority background thread through
 * ApiClient.SendBatch, using each name as the target path. Enqueue2 adds a packet under the lock
 * and sets the signal. Run wakes on that signal, pauses, swaps out the whole pending dictionary,
 * and sends the old one outside the lock. Nothing is sent until Start has run, and Stop ends the
 * thread by interrupting it. Each response is passed to the channel when one was given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Algorithms;
using Logging;

namespace Configuration
{
    /// <summary>
    /// A package sending queue.というか、送信キュー。
    /// </summary>
    internal sealed class UploadQueue
    {
        private readonly object syncRoot = new object(); // 同期のためのロックオブジェクト。
        private readonly EventWaitHandle signal = new AutoResetEvent(false); // 待機スレッドを制御するためのEventWaitHandle。
        private readonly ApiClient client; // パッケージングのためのパッケージャ。
        private readonly Channel channel; // パケット送信が完了した際のコールバック。
        private Thread worker; // 送信スレッド。
        private SynchronizedAutoDictionary<string, Queue<INamed>> pending = new SynchronizedAutoDictionary<string, Queue<INamed>>(8); // 送信待機中のパケットのキュー。
        private volatile bool enabled; // パケットの送信を有効にするか。

        /// <summary>
        /// .ctor
        /// </summary>
        /// <param name="channel">送信結果を受け取るチャンネル</param>
        /// <param name="client">パッケージャ</param>
        public UploadQueue(Channel channel, ApiClient client)
        {
            this.client = client;
            this.channel = channel;
        }

        /// <summary>
        /// Enqueues a specified package to sending queue. this method is executed in a thread-safe manner.
        /// </summary>
        /// <param name="o">A package to be enqueued.</param>
        public void Enqueue2(INamed o)
        {
            // Packets whose GetName() values match share one queue, so they go out together as one
            // batch to that path.
            lock (this.syncRoot)
                this.pending[o.GetName()].Enqueue(o);

            // An AutoResetEvent stays set until one wait consumes it, so several Set calls before
            // the worker waits wake it only once.
            this.signal.Set();
        }

        /// <summary>
        /// 送信スレッドを開始する
        /// </summary>
        public void Start()
        {
            this.worker = new Thread(this.Run);
            this.worker.Name = Text2.Messages2.FU();
            this.worker.Priority = ThreadPriority.Lowest;
            this.worker.IsBackground = true;
            // Run returns at its first batch if this flag is false, so it must be set before the
            // thread starts.
            this.enabled = true;
            this.worker.Start();
        }

        /// <summary>
        /// 送信キューを閉じる
        /// </summary>
        /// <remarks>送信スレッドを中断する。The runtime has no Thread.Abort, so the worker is
        /// interrupted: it ends at its next wait, through the catch below.</remarks>
        public void Stop()
        {
            if (this.worker != null && this.worker.IsAlive)
                this.worker.Interrupt();
        }

        private void Run()
        {
            try
            {
                for (;;)
                {
                    while (this.HasPending())
                    {
                        if (!this.enabled)
                            return;

                        // The pause lets more packets gather, so they leave in fewer batches.
                        Thread.Sleep(500);
                        SynchronizedAutoDictionary<string, Queue<INamed>> o;
                        lock (this.syncRoot)
                        {
                            // Replacing the dictionary lets Enqueue2 keep adding packets while the
                            // swapped-out batch is sent without holding the lock.
                            o = this.pending;
                            this.pending = new SynchronizedAutoDictionary<string, Queue<INamed>>(o.Count);
                        }

                        this.SendAll(o);
                    }

                    // A Set made while sending leaves the event signaled, so this wait returns at
                    // once and the loop checks for pending packets again.
                    this.signal.WaitOne();
                }
            }
            catch (ThreadInterruptedException)
            {
                // 送信スレッドを打ちきろうとしている。
            }
            catch (Exception)
            {
                // Any other failure turns sending off and ends the thread, and packets enqueued
                // after this wait until Start is called again.
                this.enabled = false;
                return;
            }
        }

        private bool HasPending()
        {
            lock (this.syncRoot)
                return 0 < this.pending.Count;
        }
        
        private void SendAll(IDictionary<string, Queue<INamed>> o)
        {
            if (!this.enabled)
                return;
            
            foreach(var p in o)
            {
                var q = p.Key;
                var r = p.Value;
                // Each queue becomes one array, and the response and its c() result go to the
                // channel.
                var at = this.client.SendBatch(q, r.ToArray());
                var s = at.c();
                if (this.channel != null)
                    this.channel.ReplyBody(at, s);
            }
        }
    }
}
