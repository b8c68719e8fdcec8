/*
 * An IFeature that, while its restricted requirement is unmet, sends a FetchRecordsCommand and an
 * ApplyRequest through the session, spaced by a random 24 to 48 hour delay plus 3537 seconds. The
 * next allowed time is kept in PlayerPrefs under nextTimeKey and loaded in the constructor, so the
 * spacing holds across restarts. Each Resume runs Schedule; when a pending frame entry exists for
 * the requirement, it sends a CheckItemCommand for that entry instead. OnMessage and Dispose do
 * nothing.
 */
namespace TutorialSteps
{
    class IntervalReminder : global::Features.IFeature, System.IDisposable
    {
        public event System.Action<global::Features.IFeature> Finished;
        long nextTime;
        readonly global::Handlers.RestrictedNode requirement;
        readonly global::Views.ISession session;
        readonly string nextTimeKey = global::Text2.Messages2.Vk();
        /// <summary>
        /// UnityEngine.Random.Range with int arguments excludes the maximum, so delays run from
        /// 86,400 to 172,799 seconds.
        /// </summary>
        const int MinDelaySeconds = 86400; // 24 hours
        const int MaxDelaySeconds = 172800; // 48 hours
        const int ExtraDelaySeconds = 3537;
        const long MinEndTicks = 600000000L; // 60 seconds
        public IntervalReminder(uint requirementId, global::Views.ISession session)
        {
            requirement = ((global::Configuration.TrackerBase)session.GetName()).Store().Section23().Find(requirementId);
            this.session = session;
            nextTime = LoadNextTime();
        }
        public void Resume()
        {
            Schedule();
        }
        public bool NeedsItem()
        {
            return requirement.IsSatisfiedBy(((global::Configuration.TrackerBase)session.GetName()).Context()) == false;
        }

        bool global::Features.IFeature.IsPending() { return NeedsItem(); }
        public void OnMessage(global::App.Threading.IMessage message)
        {
        }
        #region IDisposable Members
        public void Dispose()
        {
        }
        #endregion
        void Schedule()
        {
            var now = ((global::Configuration.TrackerBase)session.GetName()).Context().GetTotalBytes();
            var pending = ((global::Configuration.TrackerBase)session.GetName()).Context().Frames().GetByKey(requirement);
            // All three conditions must hold: the stored next time has passed, nothing is pending
            // for the requirement, and the requirement is still unmet.
            if (nextTime < now && null == pending && requirement.IsSatisfiedBy(((global::Configuration.TrackerBase)session.GetName()).Context()) == false)
            {
                // For example, a delay of 100,000 puts the next time 103,537 seconds after now,
                // about 28.8 hours.
                var delay = UnityEngine.Random.Range(MinDelaySeconds, MaxDelaySeconds);
                // endTime is now plus 3537 seconds, which is 35,370,000,000 ticks.
                var endTime = now + System.TimeSpan.FromSeconds(3537).Ticks;
                nextTime = now + System.TimeSpan.FromSeconds(delay + ExtraDelaySeconds).Ticks;
                // Written with invariant culture and read back through long.TryParse in
                // LoadNextTime.
                UnityEngine.PlayerPrefs.SetString(nextTimeKey, nextTime.ToString(System.Globalization.CultureInfo.InvariantCulture));

                // The commands go out only when endTime is above 600,000,000 ticks.
                if (MinEndTicks < endTime)
                {
                    ((global::App.Threading.IEntity)session).GetTransform().A(new global::Commands.FetchRecordsCommand
                    {
                        StartIndex = requirement.Id,
                        EndIndex = endTime,
                    });
                    ((global::App.Threading.IEntity)session).GetTransform().A(new global::Messages.ApplyRequest
                    {
                        Mode = global::Messages.NotifyKind.Hi,
                    });
                }
            }
            else if (null != pending)
                ((global::App.Threading.IEntity)session).GetTransform().A(new global::Commands.CheckItemCommand
                {
                    Id = pending.Index,
                    Duration = 1L,
                });
        }
        long LoadNextTime()
        {
            long stored;
            // A missing key falls back to the text of long.MinValue, as does unparsable text, so
            // the first Schedule always finds nextTime earlier than now.
            if (long.TryParse(UnityEngine.PlayerPrefs.GetString(nextTimeKey, long.MinValue.ToString()), out stored))
                return stored;
            return long.MinValue;
        }
    }
}
