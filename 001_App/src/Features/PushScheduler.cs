/*
 * Keeps local notifications in step with game state through an injected Hud.Scheduler. When a
 * scheduler is present, GetSettings replaces the repeating daily notice and attaches to
 * StyleApplied and StartRequest. A StyleApplied for a node of kind ip or io sets pendingCheck. The
 * next StartRequest then scans layer nodes for the latest Describe() value and, if that value lies
 * more than fifteen minutes ahead, schedules the one-shot ready notice for it. lastEndTime holds
 * the last scheduled end, so the same end is not scheduled twice.
 */
using System;
using System.Collections.Generic;

namespace Features
{
    sealed class PushScheduler : global::Nodes.ViewMediator<PushScheduler>
    {
        public PushScheduler(global::Hud.Scheduler scheduler)
        {
            this.scheduler = scheduler;
        }
        const int DailyNoticeId = 101;
        const int ReadyNoticeId = 102;
        readonly global::Hud.Scheduler scheduler;
        long lastEndTime;
        /// <summary>
        /// Set by a qualifying StyleApplied and cleared by the next StartRequest, so the scan runs
        /// once per such change.
        /// </summary>
        bool pendingCheck;


        #region ViewMediator Members
        public override void GetSettings()
        {
            if (null != scheduler)
            {
                RegisterNotifications();
                ((global::App.Actions.Context<PushScheduler>)this).B().Attach(this, new[] { global::App.Actions.EventKey<global::Archive.StyleApplied>.BCc, global::App.Actions.EventKey<global::Hud.StartRequest>.BCc });
            }
            NotifyListeners();
        }

        public override void HandleMessage(global::App.Threading.IMessage message)
        {
            if (((global::App.Threading.IMessage)message).GetKey() == global::App.Actions.EventKey<global::Archive.StyleApplied>.BCc)
            {
                var styled = message as global::Archive.StyleApplied;
                if (null != styled.Element)
                {
                    if (((global::Core.ErrorCode.ip == styled.Element.GetNode()) || (global::Core.ErrorCode.io == styled.Element.GetNode())))
                    {
                        pendingCheck = true;
                        return;
                    }
                }
            }
            else if (((((global::App.Threading.IMessage)message).GetKey() == global::App.Actions.EventKey<global::Hud.StartRequest>.BCc) && pendingCheck))
            {
                pendingCheck = false;
                // Keeps nodes of kind ip or iO whose Opacity2 is above 840.
                var nodes = global::Algorithms.Enumerables.H<global::AnimationData.TimedNode>((IEnumerable<global::AnimationData.TimedNode>)((global::Configuration.TrackerBase)GetName()).Context().Layers(), node => ((((global::Nodes.MapItem)node).GetNode() == global::Core.ErrorCode.ip || ((global::Nodes.MapItem)node).GetNode() == global::Core.ErrorCode.iO) && node.GetParent().Opacity2 > 840.0f));

                // With no matching nodes, latest stays 0, which never exceeds lastEndTime (0 or an
                // earlier end), so nothing is rescheduled.
                long latest = 0L;
                long now = DateTime.UtcNow.Ticks;
                foreach (var node in nodes)
                {
                    latest = ((node.Describe() > latest) ? node.Describe() : latest);
                }
                // Whenever a newer end appears, the daily notice is rebuilt and the old ready
                // notice is cancelled before the code decides whether to schedule a new one.
                if (lastEndTime < latest)
                {
                    RegisterNotifications();
                    // Ticks are 100 ns units, so TimeSpan converts the difference directly. For
                    // example, an end 20 minutes ahead gives 1200 seconds, which is above 900, so
                    // the notice fires in 1200 seconds; an end 10 minutes ahead only resets
                    // lastEndTime.
                    if (new TimeSpan(latest - now).TotalSeconds > 900.0f /* 15 분 */)
                    {
                        lastEndTime = latest;
                        scheduler.Schedule(((global::Configuration.TrackerBase)GetName()).Cache().Localize(global::Text2.Messages2.Ie()), ((global::Configuration.TrackerBase)GetName()).Cache().GetMessage(global::Text2.Messages2.IF()), ((global::Configuration.TrackerBase)GetName()).Cache().GetMessage(global::Text2.Messages2.IF()), (int)new TimeSpan(lastEndTime - now).TotalSeconds, ReadyNoticeId);
                        return;
                    }
                    // An end that is too close is not remembered, so any later end larger than 0
                    // is considered again.
                    lastEndTime = 0L;
                }
            }
        }
        #endregion

        void RegisterNotifications()
        {
            {
                // Cancelling both ids before adding the daily notice again avoids duplicates,
                // since this runs on every newer end.
                this.scheduler.Cancel(new[] { ReadyNoticeId }, new[] { DailyNoticeId });
                // Both intervals are 86400 seconds, which is one day; the trailing 14 is passed
                // through as given.
                scheduler.ScheduleRepeating(((global::Configuration.TrackerBase)GetName()).Cache().Localize(global::Text2.Messages2.If()), ((global::Configuration.TrackerBase)GetName()).Cache().GetMessage(global::Text2.Messages2.IG()), ((global::Configuration.TrackerBase)GetName()).Cache().GetMessage(global::Text2.Messages2.IG()), 60 * 60 * 24, 60 * 60 * 24, DailyNoticeId, 14);
            }
        }
    }
}
