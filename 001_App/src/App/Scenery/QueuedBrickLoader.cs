/*
 * Implements IPlayerController with a single in-memory item that the constructor builds and
 * Execute hands out. The constructor fills one QueuedBrickItem from Messages2 text and enqueues
 * it. Each Execute call dequeues in first-in order, so the first call with a callback receives
 * that item with Severity.of and later calls receive null with Severity.og. Subscribe sets and
 * Stop clears the started flag that Pause reports. The remaining members return fixed answers,
 * report Severity.of at once, or throw.
 */
namespace App.Scenery
{
    using Text2;
    using Common2;
    using Configuration;
    using System;
    using System.Collections.Generic;

    public sealed class QueuedBrickLoader : IPlayerController
    {
        /// <summary>
        /// Set by Subscribe and cleared by Stop; Pause only reads it and changes nothing.
        /// </summary>
        private bool started;
        private readonly Queue<IPlayerInfo> pendingItems = new Queue<IPlayerInfo>();

        public bool IsReady()
        {
            return true;
        }

        public string GetState()
        {
            return ConfigKeys.localeKey;
        }

        public bool Pause()
        {
            return this.started;
        }

        public bool Resume()
        {
            return false;
        }

        public QueuedBrickLoader()
        {
            // Only this constructor enqueues, so each instance hands out at most one item through
            // Execute.
            QueuedBrickItem item = new QueuedBrickItem();
            item.SetTitle(Messages2.tK());
            item.SetSubtitle(Messages2.tk());
            item.SetDescription(Messages2.tL());
            item.SetSource(Direction2.oD);
            this.pendingItems.Enqueue(item);
        }

        public void Subscribe(Action<Severity, string> callback)
        {
            // The flag is set even when callback is null.
            this.started = true;
            if (callback != null)
            {
                callback(Severity.of, Messages2.tl());
            }
        }

        public void Dispatch(Action<Severity> callback, LocalizedStrings strings)
        {
            if (callback != null)
            {
                callback(Severity.of);
            }
        }

        public void Execute(Action<Severity, IPlayerInfo> callback, string name, CallbackContext context)
        {
            if (callback != null)
            {
                // A null callback skips this whole block, so the item stays queued for a later
                // call.
                if (0 < this.pendingItems.Count)
                {
                    callback(Severity.of, this.pendingItems.Dequeue());
                }
                else
                {
                    callback(Severity.og, null);
                }
            }
        }

        public void Stop()
        {
            this.started = false;
        }

        public void DispatchTo(Action<Severity> callback, LocalizedText text)
        {
            // Unlike Dispatch, this overload never calls back and always throws
            // NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Entry returned by Execute; its setters are internal, so only code in the same assembly
        /// fills it.
        /// </summary>
        public sealed class QueuedBrickItem : IPlayerInfo
        {
            private string name;
            private string title;
            private string caption;
            private Direction2 role;

            public string GetName()
            {
                return this.name;
            }

            /// <summary>
            /// Stores into name, which GetName returns; likewise SetSubtitle feeds title for
            /// GetTitle and SetDescription feeds caption for GetCaption.
            /// </summary>
            internal void SetTitle(string value)
            {
                this.name = value;
            }

            public string GetTag()
            {
                return ConfigKeys.localeKey;
            }

            public string GetTitle()
            {
                return this.title;
            }

            internal void SetSubtitle(string value)
            {
                this.title = value;
            }

            public string GetCaption()
            {
                return this.caption;
            }

            internal void SetDescription(string value)
            {
                this.caption = value;
            }

            /// <summary>
            /// Fixed for every item, not stored per instance.
            /// </summary>
            public long GetTotal()
            {
                return 5L;
            }

            public object GetPayload()
            {
                return null;
            }

            public Direction2 GetRole()
            {
                return this.role;
            }

            internal void SetSource(Direction2 value)
            {
                this.role = value;
            }

            public override string ToString()
            {
                // Formats name, title and caption in that order with a format string from
                // Messages2.
                return string.Format(Messages2.FY(), this.GetName(), this.GetTitle(), this.GetCaption());
            }
        }
    }
}
