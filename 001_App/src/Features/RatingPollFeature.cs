/*
 * Runs a one-time rating poll. Activate migrates a legacy PlayerPrefs flag and, unless the app is
 * already marked rated, attaches to TypesAdded. A TypesAdded containing StatisticsRecord whose
 * looked-up value reaches threshold unregisters the mediator; if the cooldown since the last
 * showing has passed, it saves the show time and opens a RatingPollDialog. Button events from the
 * dialog set rating, may open the store or a review prompt, send a PollEvent with any typed text,
 * mark the app rated and close the dialog. Times come from GetTotalBytes() and are compared with
 * tick offsets.
 */
using System;
using System.Text;
using UnityEngine;

using Text2;

namespace Features
{
    public sealed class RatingPollFeature : global::Nodes.ViewMediator<RatingPollFeature>
    {
        public RatingPollFeature(uint cooldownHours, string marketId)
        {
            // For example, 72 hours becomes 72 × 36,000,000,000 = 2,592,000,000,000 ticks.
            cooldownTicks = TimeSpan.FromHours(cooldownHours).Ticks;
            this.marketId = marketId;
        }
        readonly long cooldownTicks;
        readonly long threshold = 2400;

        string marketId;

        /// <summary>
        /// -1 means no choice has been made yet; ResetDialog restores it, and the label handlers
        /// set 0, 1 or 2.
        /// </summary>
        int rating = -1;
        /// <summary>
        /// Cleared while the review prompt is open. While it is false, a TradeClick sends the
        /// rating directly instead of offering the prompt again.
        /// </summary>
        bool canRequestReview = true;
        /// <summary>
        /// Set once the dialog has been shown or the legacy flag was found; after that,
        /// HandleMessage ignores every message.
        /// </summary>
        bool handled;
        const string PollKey = "poll_rating01";
        const string DisplayedKey = "poll_rating01_displayed";
        global::Views.RatingPollDialog dialog;
        const string PollName = "PollRating01";

        #region Context<T> Members
        public override void Activate()
        {
            // Migration runs before the rated check, so a legacy flag sets handled even when the
            // subscription is still made.
            MigrateLegacyState();
            if (IsRated() == false)
            {
                ((global::App.Actions.Context<RatingPollFeature>)this).B().Attach(this, new[] { global::App.Actions.EventKey<global::Configuration.TypesAdded>.BCc });
            }
        }

        public override void HandleMessage(global::App.Threading.IMessage message)
        {
            if (handled)
                return;
            if (((global::App.Threading.IMessage)message).GetKey() == global::App.Actions.EventKey<global::Configuration.TypesAdded>.BCc)
            {
                var added = message as global::Configuration.TypesAdded;
                if (null != added && added.Types.Contains(typeof(global::Nodes.StatisticsRecord)))
                {
                    var value = ((global::Configuration.TrackerBase)base.GetName()).Context().Pages().SetHandle(((global::Configuration.TrackerBase)base.GetName()).Store().Section2().Find(14));
                    // Unregistering happens even when the cooldown is still running, so a poll
                    // skipped for cooldown is not retried through TypesAdded while this mediator
                    // lives.
                    if (value >= threshold)
                    {
                        ((global::App.Actions.Context<RatingPollFeature>)this).B().Unregister(global::App.Actions.EventKey<global::Configuration.OptionsMessage>.BCc, this);
                        ((global::App.Actions.Context<RatingPollFeature>)this).B().Unregister(global::App.Actions.EventKey<global::Configuration.TypesAdded>.BCc, this);
                        if (IsCooldownOver())
                        {
                            handled = true;
                            // Saving before showing restarts the cooldown from this showing,
                            // whatever the user then picks.
                            SaveShownTime(((global::Configuration.TrackerBase)base.GetName()).Context().GetTotalBytes());
                            ShowDialog();
                        }
                    }
                }
            }
        }
        void OnDialogEvent(object sender, global::Game2.PayloadEventArgs args)
        {
            // Under Tt, the label decides the step: hX() sets 0 and calls DismissView, hx() sets 1
            // and calls ConfirmView, and hY() sets 2, marks rated, sends the rating with Root()
            // text, opens the store and closes. Other labels are ignored.
            switch (args.GetSource())
            {
                case global::Game2.ButtonAction.Tt:
                    {
                        var label = args.GetLabel();
                        if (label == Messages2.hX())
                        {
                            rating = 0;
                            dialog.DismissView();
                            return;
                        }
                        if (label == Messages2.hx())
                        {
                            rating = 1;
                            dialog.ConfirmView();
                            return;
                        }
                        if (label == Messages2.hY())
                        {
                            rating = 2;
                            MarkRated();
                            SendRating(dialog.Root());
                            OpenStore();
                            CloseDialog();
                            return;
                        }
                        return;
                    }
                // TradeClick sends the current rating. When a review prompt is due, the prompt is
                // shown first and sending waits for OnReviewPromptEvent.
                case global::Game2.ButtonAction.TradeClick:
                    if (ShouldRequestReview())
                    {
                        ShowReviewPrompt();
                        return;
                    }
                    MarkRated();
                    SendRating(dialog.Root());
                    CloseDialog();
                    return;
                // TV restarts the dialog with rating cleared; Tu closes it without sending or
                // marking rated.
                case global::Game2.ButtonAction.TV:
                    ResetDialog();
                    return;
                case global::Game2.ButtonAction.Tu:
                    CloseDialog();
                    return;
            }
        }
        #endregion

        #region ViewMediator Members

        /// <summary>
        /// Teardown closes any open dialog so that its handler is detached.
        /// </summary>
        public override void GetContext()
        {
            CloseDialog();
        }

       
        #endregion


        void OpenStore()
        {
            ((global::Configuration.TrackerBase)base.GetName()).AppContext().OpenMarket(marketId);
        }

        /// <summary>
        /// When View() is non-empty, the text is hy(), then the comment followed by a line break,
        /// then View(); otherwise it is empty and the comment is dropped. For example, View "x"
        /// with an empty comment gives hy(), a line break, then "x".
        /// </summary>
        void SendRating(string comment)
        {
            StringBuilder text = new StringBuilder();
            if (string.IsNullOrEmpty(dialog.View()) == false)
            {
                text.Append(Messages2.hy()).AppendLine(string.IsNullOrEmpty(comment) ? string.Empty : comment).Append(dialog.View());
            }
            else
            {
                text.Append(string.Empty);
            }
            ((global::App.Actions.Context<RatingPollFeature>)this).b().A(new global::Messages.SelectionMessage
            {
                Selection = new global::App.Scenery.PollEvent
                {
                    Message = text.ToString(),
                    PollId = Messages2.hZ(),
                    Selection = rating,
                }
            });
        }

        void ShowDialog()
        {
            // A dialog is created only when none exists, so a repeat call keeps the current dialog
            // and its state.
            if (null == dialog)
            {
                dialog = new global::Views.RatingPollDialog(base.GetName(), Messages2.hz());
                dialog.AddItemsChangedHandler(new System.EventHandler<global::Game2.PayloadEventArgs>(OnDialogEvent));
                // ResetDialog reads the dialog field, so it must follow the assignment.
                ResetDialog();
            }
        }
        void CloseDialog()
        {
            if (null != dialog)
            {
                dialog.RemoveItemsChangedHandler(new System.EventHandler<global::Game2.PayloadEventArgs>(OnDialogEvent));
                dialog.Dispose();
                // Nulling the field lets ShowDialog build a fresh dialog and makes later
                // CloseDialog calls do nothing.
                dialog = null;
            }
        }
        void MarkRated()
        {
            base.GetName().AppContext().SetValue(Life.Model.Setting.ApplicationRated, true);
        }
        bool IsRated()
        {
            return (bool)base.GetName().AppContext().GetValue(Life.Model.Setting.ApplicationRated);
        }
        /// <summary>
        /// Returns true when nothing is stored or the stored text is not a number; otherwise it
        /// requires now ≥ shown + cooldown. For example, shown at 1,000 with a cooldown of 500
        /// passes from 1,500.
        /// </summary>
        bool IsCooldownOver()
        {
            string stored = PlayerPrefs.GetString(Messages2.IA(), string.Empty);
            if (string.IsNullOrEmpty(stored))
            {
                return true;
            }
            long shownTime = 0L;
            return !long.TryParse(stored, out shownTime) || (((global::Configuration.TrackerBase)base.GetName()).Context().GetTotalBytes() >= shownTime + cooldownTicks);
        }
        void SaveShownTime(long time)
        {
            PlayerPrefs.SetString(Messages2.IA(), time.ToString());
        }
        void ResetDialog()
        {
            rating = -1;
            canRequestReview = true;
            dialog.ShowView();
        }
        bool ShouldRequestReview()
        {
            // The review prompt is offered only when it is allowed, the dialog's View() text is
            // non-empty, and Root() fails IsValidAddress.
            return canRequestReview && string.IsNullOrEmpty(dialog.View()) == false && IsValidAddress(dialog.Root()) == false;
        }
        /// <summary>
        /// When the legacy int under Ia() is non-zero, the poll counts as handled for this run. If
        /// no show time is stored, one is written as now + 28 days − cooldown, so IsCooldownOver
        /// first passes 28 days from now; with a 72-hour cooldown, the stored value is now + 25
        /// days.
        /// </summary>
        void MigrateLegacyState()
        {
            if (PlayerPrefs.GetInt(Messages2.Ia(), 0) != 0)
            {
                handled = true;

                string stored = PlayerPrefs.GetString(Messages2.IA(), string.Empty);
                if (string.IsNullOrEmpty(stored))
                    SaveShownTime(((global::Configuration.TrackerBase)base.GetName()).Context().GetTotalBytes() + TimeSpan.FromDays(28).Ticks - cooldownTicks);
            }
        }
        /// <summary>
        /// Opens an ActionWidget with four localized texts and routes its button result to
        /// OnReviewPromptEvent; canRequestReview stays false until that result arrives.
        /// </summary>
        void ShowReviewPrompt()
        {
            canRequestReview = false;

            var locator = ((global::App.Threading.ServiceLocator<global::Configuration.TrackerBase>)base.GetName()).A();
            var parameters = new global::Core.PropertyBag(new global::Core.PropertyBag[0]);
            parameters.Put(Messages2.ht(), ((global::Configuration.TrackerBase)base.GetName()).Cache().Localize(Messages2.Ib()));
            parameters.Put(Messages2.hu(), ((global::Configuration.TrackerBase)base.GetName()).Cache().Localize(Messages2.IC()));
            parameters.Put(Messages2.Ic(), ((global::Configuration.TrackerBase)base.GetName()).Cache().Localize(Messages2.ID()));
            parameters.Put(Messages2.hv(), ((global::Configuration.TrackerBase)base.GetName()).Cache().Localize(Messages2.Id()));
            ((global::Logging.Dispatcher)locator).A(new global::Hud.SceneRequest(new global::AnimationData.ActionWidget(this, base.GetName(), Messages2.IB(), string.Empty, parameters, OnReviewPromptEvent), this, null));
        }

        /// <summary>
        /// Checks shape only. The value must split on the first char of IE() into exactly two
        /// parts, and the second part must split on the first char of cU() into at least two pieces
        /// whose last piece is non-empty. For example, A{IE}B{cU}C passes, while A{IE}B{cU} fails.
        /// </summary>
        bool IsValidAddress(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            // Any exception, such as an empty separator string making [0] fail, yields false.
            try
            {
                var parts = value.Split(Messages2.IE()[0]);
                if (parts.Length == 2)
                {
                    var domainParts = parts[1].Split(Messages2.cU()[0]);
                    if (domainParts.Length >= 2)
                    {
                        if (domainParts[domainParts.Length - 1].Length == 0)
                        {
                            return false;
                        }
                        return true;
                    }
                    return false;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        void OnReviewPromptEvent(object sender, global::Game2.PayloadEventArgs args)
        {
            // Only a TradeClick on the prompt completes the poll, with an empty comment. Any other
            // result re-enables the prompt, so the next TradeClick on the dialog offers it again.
            if (global::Game2.ButtonAction.TradeClick == args.GetSource())
            {
                MarkRated();
                SendRating(string.Empty);
                CloseDialog();
                return;
            }
            canRequestReview = true;
        }
    }
}
