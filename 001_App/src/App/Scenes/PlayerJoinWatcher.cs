/*
 * Shows a WidgetWindowHost for a fixed link when an EventPayload of category TU names this
 * watcher's trigger string. The host field is the only state: Open creates the host only when none
 * exists, and both Close and GetContext dispose it and reset it to null. Any event the host raises
 * closes it. The link is normalized once in the constructor.
 */
using System;

using Algorithms;
using App.Core;
using App.Views;
using Hud;
using App.Threading;
using AnimationData;
using App.Actions;
using Game2;
using Logging;
using Nodes;
using Text2;

namespace App.Scenes
{
    public sealed class PlayerJoinWatcher : ViewMediator<PlayerJoinWatcher>
    {
        private readonly string link;
        private WidgetWindowHost host;

        /// <summary>
        /// Compared with string.Compare, which is case-sensitive, so the event name must match
        /// exactly.
        /// </summary>
        private readonly string triggerName = Messages2.IV();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PlayerJoinWatcher(string link)
        {
            this.link = link;

            if (this.link.StartsWith(Messages2.IS()))
            {
                // When the prefix matches, exactly three leading characters are removed; a link
                // without the prefix is kept unchanged.
                this.link = this.link.Remove(0, 3);
            }
        }

        /// <summary>
        /// オーバーライド
        /// </summary>
        public override void Activate()
        {
            ((Context<PlayerJoinWatcher>)this).B().Attach(this, new string[] { EventKey<EventPayload>.BCc });
        }

        /// <summary>
        /// オーバーライド
        /// </summary>
        public override void HandleMessage(IMessage _event)
        {
            // Only EventPayload messages are inspected; other keys fall through without effect.
            if (EventKey<EventPayload>.BCc == (_event as IMessage).GetKey())
            {
                EventPayload _e = _event as EventPayload;

                if (ButtonAction.TU == _e.Category)
                {
                    if (string.Compare(_e.Name, this.triggerName) == 0)
                    {
                        this.Open();
                    }
                }
            }
        }

        public override void GetContext()
        {
            if (this.host != null)
            {
                this.host.Dispose();
                this.host = null;
            }
        }

        /// <summary>
        /// The event arguments are not examined, so every host event ends in Close.
        /// </summary>
        private void HandleHostEvent(object sender, PayloadEventArgs e)
        {
            this.Close();
        }

        private void Open()
        {
            if (null == this.host)
            {
                // The host is built with default settings, then subscribed before View and
                // activation, so events raised during showing are already handled.
                this.host = new WidgetWindowHost(base.GetName(), this.link, default(WidgetWindowHost.WidgetSettings));

                this.host.AddItemsChangedHandler(HandleHostEvent);
                this.host.View();
                ((WidgetBase)this.host).SetActive2(true);
            }
        }

        private void Close()
        {
            if (null != this.host)
            {
                this.host.Dispose();
                this.host = null;
            }
        }
    }
}
