/*
 * An IFeature that cycles a timed offer window through a state and a deadline kept in PlayerPrefs.
 * With state -1 (nothing stored), or state 0 after its deadline, it fetches record 8016 and
 * requests one component 8018. If the returned unit's parent is EffectTable.mY, the state becomes
 * 1 with a 12-hour deadline and the window opens. With any other state, before the deadline the
 * window reopens under the same check; after the deadline a pending record is checked and the
 * state returns to 0 with a random 48 to 60 hour deadline. A dialog button or an ItemWithTag for
 * the component closes the window and raises Finished.
 */
using System;

namespace TutorialSteps
{
    class ScheduledPrompt : global::Features.IFeature, IDisposable
    {
        public event Action<global::Features.IFeature> Finished;
        /// <summary>
        /// Random.Range with int arguments excludes maxDelaySeconds, so the idle delay is 172,800
        /// to 215,999 seconds.
        /// </summary>
        readonly int minDelaySeconds = 172800;
        /// <summary>
        /// Length of the active state: 43,200 seconds, or 12 hours.
        /// </summary>
        readonly int activeSeconds = 43200;
        readonly int maxDelaySeconds = 216000;
        readonly string deadlineKey = global::Text2.Messages2.VJ();
        readonly string stateKey = global::Text2.Messages2.Vj();
        readonly uint recordId = 8016;
        readonly uint chunkId = 8017;
        readonly uint componentId = 8018;
        readonly global::Views.ISession session;
        readonly Func<global::Views.ISession, global::Views.WidgetWindowController> createWindow;
        global::Views.WidgetWindowController window;
        global::Models.Component2 component;
        global::Handlers.ChunkRef chunk;
        public ScheduledPrompt(global::Views.ISession session, Func<global::Views.ISession, global::Views.WidgetWindowController> createWindow)
        {
            this.session = session;
            this.createWindow = createWindow;
            component = ((global::Handlers.EntityRegistry<global::Models.Component2>)((global::Configuration.TrackerBase)this.session.GetName()).Store().Section12()).Find(componentId);
            chunk = ((global::Configuration.TrackerBase)this.session.GetName()).Store().Section20().Find(chunkId);
        }
        public void Resume()
        {
            // An open window means the current state is already on screen, so Resume does not
            // evaluate again.
            if (null != window)
                return;
            Evaluate();
        }
        public bool HasRoom()
        {
            return IsLimitReached() == false;
        }

        /// <summary>
        /// Pending while the chunk group's count is below Limit2.
        /// </summary>
        bool global::Features.IFeature.IsPending() { return HasRoom(); }
        public void OnMessage(global::App.Threading.IMessage message)
        {
            if (null == window)
                return;
            if (((global::App.Threading.IMessage)message).GetKey() != global::App.Actions.EventKey<global::Archive.ItemWithTagMessage>.BCc)
                return;
            var tagged = message as global::Archive.ItemWithTagMessage;
            // Reference comparison: only this same Component2 instance closes the window.
            if (component == tagged.item.GetBonus())
            {
                CloseWindow();
                if (null != Finished)
                    Finished.Invoke(this);
            }
        }
        #region IDisposable Members
        public void Dispose()
        {
            CloseWindow();
        }
        #endregion


        /// <summary>
        /// StateNone matches LoadState's default when nothing is stored; the active state is
        /// written as the literal 1 by OnFirstItem and OnIdleItem.
        /// </summary>
        const int StateNone = -1;
        const int StateIdle = 0;
        void Evaluate()
        {
            var now = ((global::Configuration.TrackerBase)session.GetName()).Context().GetTotalBytes();
            var state = LoadState();
            // The long.MinValue default makes expired true when no deadline is stored.
            var expired = now > LoadDeadline();
            switch (state)
            {
                case StateNone:
                    {
                        var request = new global::Commands.FetchRecordsCommand
                        {
                            StartIndex = recordId,
                            Step = 1L,
                            AutoRelease = true,
                            OnComplete = OnFirstRecords,
                        };
                        ((global::App.Threading.IEntity)session).GetTransform().A(request);
                        return;
                    }
                case StateIdle:
                    // Idle with time left does nothing, so the prompt waits for a Resume after the
                    // deadline.
                    if (expired)
                    {
                        var request = new global::Commands.FetchRecordsCommand
                        {
                            StartIndex = recordId,
                            Step = 1L,
                            AutoRelease = true,
                            OnComplete = OnIdleRecords,
                        };
                        ((global::App.Threading.IEntity)session).GetTransform().A(request);
                        return;
                    }
                    break;
                default:
                    if (expired)
                    {
                        // The pending record is checked before the state returns to idle.
                        CheckPendingItem();

                        // 10,000,000 ticks per second; the int from Range is widened to long
                        // before multiplying. For example, 180,000 seconds gives 1,800,000,000,000
                        // ticks, so the idle deadline is 50 hours ahead.
                        var delay = 10000000L * UnityEngine.Random.Range(minDelaySeconds, maxDelaySeconds);
                        SaveState(0, ((global::Configuration.TrackerBase)session.GetName()).Context().GetTotalBytes() + delay);
                        return;
                    }
                    else
                    {
                        var request = new global::Commands.FetchRecordsCommand
                        {
                            StartIndex = recordId,
                            Step = 1L,
                            AutoRelease = true,
                            OnComplete = OnActiveRecords,
                        };
                        ((global::App.Threading.IEntity)session).GetTransform().A(request);
                    }
                    break;
            }
        }
        void CheckPendingItem()
        {
            // When no record exists under recordId, nothing is sent.
            var record = ((global::Configuration.TrackerBase)session.GetName()).Context().Pages().GetByHandle(recordId);
            if (null != record)
                ((global::App.Threading.IEntity)session).GetTransform().A((new global::Commands.CheckItemCommand
                {
                    Id = record.Index,
                    Duration = 1L,
                    AutoRelease = true
                }));
        }
        void ShowWindow()
        {
            window = createWindow.Invoke(session);
            var created = window;
            var parameters = new global::Core.PropertyBag(new global::Core.PropertyBag[0]);
            // The window gets a placeholder under VK() backed by GetRemainingSeconds, which
            // derives the countdown from the stored deadline.
            parameters.Put(global::Text2.Messages2.VK(), global::Core.PlaceholderExtensions.ToPlaceholder(this, GetRemainingSeconds));
            created.SetParameters(parameters);
            window.AddItemsChangedHandler(new EventHandler<global::Game2.PayloadEventArgs>(OnDialogEvent));
            window.View();
        }
        void OnDialogEvent(object sender, global::Game2.PayloadEventArgs args)
        {
            // Any button other than Tu dispatches the reward update; every button closes the
            // window and raises Finished.
            if (args.GetSource() != global::Game2.ButtonAction.Tu)
            {
                ((global::Logging.Dispatcher)((global::App.Threading.IEntity)session).GetContext()).A(new global::App.Scenes.RewardUpdateMessage
                    {
                        Kind = global::Game2.ButtonAction.Tv,
                        Reward = global::Algorithms.Enumerables.c<global::Sessions.RequirementNode>(component.Children()) as global::Models.Slot,
                        Arguments = new object[]
                        {
                            global::Algorithms.Enumerables.c<global::Handlers.LinkedNode>(component.Tags2()),
                            new[]{ component },
                        },
                    });
            }
            CloseWindow();
            if (null != Finished)
                Finished.Invoke(this);
        }
        bool IsLimitReached()
        {
            var count = ((global::Configuration.TrackerBase)session.GetName()).Context().Buffers().GetGroupByKey(chunk, false).Count;
            // For example, with a Limit2 of 1, a count of 0 keeps the feature pending and a count
            // of 1 reaches the limit.
            return count >= chunk.Limit2;
        }
        void CloseWindow()
        {
            if (null == window)
                return;
            window.Dispose();
            window = null;
        }
        int LoadState()
        {
            return UnityEngine.PlayerPrefs.GetInt(stateKey, -1);
        }
        long LoadDeadline()
        {
            long deadline;
            if (long.TryParse(UnityEngine.PlayerPrefs.GetString(deadlineKey, long.MinValue.ToString()), out deadline))
                return deadline;
            return long.MinValue;
        }
        void SaveState(int state, long deadline)
        {
            UnityEngine.PlayerPrefs.SetInt(stateKey, state);
            UnityEngine.PlayerPrefs.SetString(deadlineKey, deadline.ToString());
        }
        /// <summary>
        /// The records list is ignored; the callback requests one unit of the component and
        /// continues in OnFirstItem.
        /// </summary>
        void OnFirstRecords(System.Collections.Generic.IList<global::Handlers.QuantifiedNode> records)
        {
            ((global::App.Threading.IEntity)session).GetTransform().A(new global::Commands.ItemRequest
            {
                Item = component,
                Count = 1,
                Callback = OnFirstItem,
            });
        }
        void OnIdleRecords(System.Collections.Generic.IList<global::Handlers.QuantifiedNode> records)
        {
            ((global::App.Threading.IEntity)session).GetTransform().A(new global::Commands.ItemRequest
            {
                Item = component,
                Count = 1,
                Callback = OnIdleItem,
            });
        }
        void OnActiveRecords(System.Collections.Generic.IList<global::Handlers.QuantifiedNode> records)
        {
            ((global::App.Threading.IEntity)session).GetTransform().A(new global::Commands.ItemRequest
            {
                Item = component,
                Count = 1,
                Callback = OnActiveItem,
            });
        }
        /// <summary>
        /// When the unit's parent is mY, the state becomes 1 with a deadline 43,200 seconds
        /// (432,000,000,000 ticks) ahead, and the window opens. Otherwise only the pending record
        /// is checked and the state is left as it was, so the next Resume tries again.
        /// </summary>
        void OnFirstItem(global::Nodes.Unit unit)
        {
            if (null != unit && global::Archive.EffectTable.mY == unit.GetParent())
            {
                var duration = 10000000L * activeSeconds;
                SaveState(1, ((global::Configuration.TrackerBase)session.GetName()).Context().GetTotalBytes() + duration);
                ShowWindow();
                return;
            }
            CheckPendingItem();
        }
        /// <summary>
        /// Same outcome as OnFirstItem, reached from the idle state after its deadline.
        /// </summary>
        void OnIdleItem(global::Nodes.Unit unit)
        {
            if (null != unit && global::Archive.EffectTable.mY == unit.GetParent())
            {
                var duration = 10000000L * activeSeconds;
                SaveState(1, ((global::Configuration.TrackerBase)session.GetName()).Context().GetTotalBytes() + duration);
                ShowWindow();
                return;
            }
            CheckPendingItem();
        }
        /// <summary>
        /// In the active state a failed check changes nothing, and the window stays closed until
        /// the next Resume or the deadline.
        /// </summary>
        void OnActiveItem(global::Nodes.Unit unit)
        {
            if (null != unit && global::Archive.EffectTable.mY == unit.GetParent())
            {
                ShowWindow();
            }
        }

        /// <summary>
        /// For example, a deadline 90 seconds ahead gives 90, and a past deadline is clamped to 0;
        /// the state argument is ignored.
        /// </summary>
        object GetRemainingSeconds(object state)
        {
            var now = ((global::Configuration.TrackerBase)session.GetName()).Context().GetTotalBytes();
            return Math.Max(0, (int)new TimeSpan(LoadDeadline() - now).TotalSeconds);
        }
    }
}
