/*
 * Shows chains of native alert dialogs for a sync notice and reports the user's final choice to a
 * callback as a StartEvent, StopEvent, ErrorEvent or SkipEvent. Dispatch fills a PropertyBag with
 * the previous and next record notes plus a level and progress computed from the next record's
 * Version, then picks the first dialog by notice. Each dialog's result handler either calls the
 * callback or opens a follow-up dialog with the same callback, records and bag. Some paths never
 * call the callback: Cleared quits the application, the Failed dialog ignores its result, and
 * results a handler doesn't test for are dropped.
 */
using Core;
using Archive;
using Life;
using Life.Unity.Application;
using Logging;
using App.Threading;
using Sessions;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using App.Actions;
using Handlers;
using Nodes;
using Hud;

namespace Configuration
{
    public class DialogRouter
    {
        #region Fields

        /// <summary>
        /// Used on each level or progress computation to reach the store through its Hub.
        /// </summary>
        private readonly UnityLoader _loader;
        /// <summary>
        /// Taken from loader.Settings once in the constructor, so a later change to that property
        /// isn't seen here; it supplies every localized message and button label.
        /// </summary>
        private readonly Localizer _contentDirectory;

        #endregion

        #region Constructors

        public DialogRouter(UnityLoader loader)
        {
            _loader = loader;
            _contentDirectory = loader.Settings;
        }

        #endregion
		
        #region Methods
		/// <summary>
		/// Notice values without a case return without showing anything or calling the callback.
		/// When nextView is null the bag gets empty notes, level 1 and progress 0.
		/// </summary>
		public void Dispatch(SyncNotice viewName, Action<Context> callback, SettingRecord previousView, SettingRecord nextView)
		{
			PropertyBag parameter = new PropertyBag();
			parameter.Put(Text2.Messages2.fH(), previousView != null ? previousView.Note : string.Empty);
			parameter.Put(Text2.Messages2.fh(), nextView != null ? nextView.Note : string.Empty);
			// ComputeLevel and ComputeProgress each look up the thresholds again. Both run before
			// the switch, so even for Cleared, which uses no bag, the lookup happens.
			parameter.Put(Text2.Messages2.fI(), nextView != null ? this.ComputeLevel(nextView.Version) : 1);
			parameter.Put(Text2.Messages2.fi(), nextView != null ? this.ComputeProgress(nextView.Version) : 0L);
			switch (viewName)
			{
				case SyncNotice.Retried:
					this.ShowStartPrompt(callback, previousView, nextView, parameter);
					return;
				case SyncNotice.Completed:
					this.ShowSkipPrompt(callback, previousView, nextView, parameter);
					return;
				case SyncNotice.Cleared:
					// Quits directly; no dialog appears and the callback is never invoked.
					global::UnityEngine.Application.Quit();
					return;
				case SyncNotice.Failed:
					this.ShowBlockingNotice(callback, previousView, nextView, parameter);
					return;
				case SyncNotice.Loaded:
					this.ShowChoicePrompt(callback, previousView, nextView, parameter);
					return;
				case SyncNotice.Restored:
					this.ShowResolutionPrompt(callback, previousView, nextView, parameter);
					return;
				case SyncNotice.UserChanged:
					this.ShowOptionalPrompt(callback, previousView, nextView, parameter);
					return;
				default:
					return;
			}
		}
		/// <summary>
		/// Shows the start prompt with an empty bag, so its message is localized without note,
		/// level or progress values.
		/// </summary>
		public void ShowPlainDialog(global::System.Action<Context> callback)
		{
			this.ShowStartPrompt(callback, null, null, new PropertyBag());
		}
		/// <summary>
		/// Starts the review chain with no previous record. The bag is empty, so nextView is
		/// carried along but none of its values reach the message.
		/// </summary>
		public void ShowSecondaryDialog(global::System.Action<Context> callback, SettingRecord nextView)
		{
			this.ShowReviewPrompt(callback, null, nextView, new PropertyBag());
		}
		/// <summary>
		/// Only Positive and Negative results reach the callback; any other result is dropped.
		/// </summary>
		private void ShowOptionalPrompt(Action<Context> callback, SettingRecord previousView, SettingRecord nextView, PropertyBag parameter)
		{
			new NativeAlertDialog(string.Empty, this._contentDirectory.LocalizeWithSettings(Text2.Messages2.fJ(), parameter), false, this._contentDirectory.GetMessage(Text2.Messages2.fj()), this._contentDirectory.GetMessage(Text2.Messages2.fK()), string.Empty, delegate(NativeAlertDialog.AlertResult x)
			{
				switch (x)
				{
					case NativeAlertDialog.AlertResult.Positive:
						callback(new StartEvent());
						break;
					case NativeAlertDialog.AlertResult.Negative:
						callback(new StopEvent());
						break;
				}
			}).Show();
		}
		private void ShowOptionalPromptCompact(Action<Context> callback, SettingRecord previousView, SettingRecord nextView, PropertyBag parameter)
		{
			new NativeAlertDialog(string.Empty, this._contentDirectory.LocalizeWithSettings(Text2.Messages2.fk(), parameter), false, this._contentDirectory.GetMessage(Text2.Messages2.fj()), this._contentDirectory.GetMessage(Text2.Messages2.fL()), delegate(NativeAlertDialog.AlertResult x)
			{
				switch (x)
				{
					case NativeAlertDialog.AlertResult.Positive:
						callback(new StartEvent());
						break;
					case NativeAlertDialog.AlertResult.Negative:
						callback(new StopEvent());
						break;
				}
			}).Show();
		}
		/// <summary>
		/// Positive leads to a notice that always ends in ErrorEvent. Negative leads to a confirm
		/// prompt ending in StartEvent or StopEvent. Neutral sends StopEvent directly.
		/// </summary>
		private void ShowResolutionPrompt(Action<Context> callback, SettingRecord previousView, SettingRecord nextView, PropertyBag parameter)
		{
			new NativeAlertDialog(string.Empty, this._contentDirectory.LocalizeWithSettings(Text2.Messages2.fl(), parameter), false, this._contentDirectory.GetMessage(Text2.Messages2.fj()), this._contentDirectory.GetMessage(Text2.Messages2.fK()), this._contentDirectory.GetMessage(Text2.Messages2.fL()), delegate(NativeAlertDialog.AlertResult x)
			{
				switch (x)
				{
					case NativeAlertDialog.AlertResult.Positive:
						this.ShowResolvedNotice(callback, previousView, nextView, parameter);
						break;
					case NativeAlertDialog.AlertResult.Negative:
						this.ShowConfirmPrompt(callback, previousView, nextView, parameter);
						break;
					case NativeAlertDialog.AlertResult.Neutral:
						callback(new StopEvent());
						break;
				}
			}).Show();
		}
		/// <summary>
		/// Whatever the user presses, the result is an ErrorEvent.
		/// </summary>
		private void ShowResolvedNotice(Action<Context> callback, SettingRecord previousView, SettingRecord nextView, PropertyBag parameter)
		{
			new NativeAlertDialog(string.Empty, this._contentDirectory.LocalizeWithSettings(Text2.Messages2.fM(), parameter), false, this._contentDirectory.GetMessage(Text2.Messages2.fm()), delegate(NativeAlertDialog.AlertResult x)
			{
				callback(new ErrorEvent());
			}).Show();
		}
		private void ShowConfirmPrompt(Action<Context> callback, SettingRecord previousView, SettingRecord nextView, PropertyBag parameter)
		{
			new NativeAlertDialog(string.Empty, this._contentDirectory.LocalizeWithSettings(Text2.Messages2.fN(), parameter), false, this._contentDirectory.GetMessage(Text2.Messages2.fj()), this._contentDirectory.GetMessage(Text2.Messages2.fK()), delegate(NativeAlertDialog.AlertResult x)
			{
				switch (x)
				{
					case NativeAlertDialog.AlertResult.Positive:
						callback(new StartEvent());
						break;
					case NativeAlertDialog.AlertResult.Negative:
						callback(new StopEvent());
						break;
				}
			}).Show();
		}
		private void ShowStartPrompt(Action<Context> callback, SettingRecord previousView, SettingRecord nextView, PropertyBag parameter)
		{
			new NativeAlertDialog(string.Empty, this._contentDirectory.LocalizeWithSettings(Text2.Messages2.fn(), parameter), false, this._contentDirectory.GetMessage(Text2.Messages2.fO()), this._contentDirectory.GetMessage(Text2.Messages2.fL()), delegate(NativeAlertDialog.AlertResult x)
			{
				switch (x)
				{
					case NativeAlertDialog.AlertResult.Positive:
						callback(new StartEvent());
						break;
					case NativeAlertDialog.AlertResult.Negative:
						callback(new StopEvent());
						break;
				}
			}).Show();
		}
		/// <summary>
		/// The handler is empty, so the callback passed to Dispatch for a Failed notice is never
		/// called; the dialog only informs.
		/// </summary>
		private void ShowBlockingNotice(Action<Context> callback, SettingRecord previousView, SettingRecord nextView, PropertyBag parameter)
		{
			new NativeAlertDialog(string.Empty, this._contentDirectory.LocalizeWithSettings(Text2.Messages2.fo(), parameter), false, this._contentDirectory.GetMessage(Text2.Messages2.fm()), delegate(NativeAlertDialog.AlertResult x)
			{
			}).Show();
		}
		/// <summary>
		/// Both answers lead to further dialogs. Because Negative in ShowFallbackPrompt returns
		/// here, the user can move back and forth between the two until choosing Positive there
		/// (ErrorEvent) or Negative here (an acknowledge notice, then StartEvent).
		/// </summary>
		private void ShowChoicePrompt(Action<Context> callback, SettingRecord previousView, SettingRecord nextView, PropertyBag parameter)
		{
			new NativeAlertDialog(string.Empty, this._contentDirectory.LocalizeWithSettings(Text2.Messages2.fP(), parameter), false, this._contentDirectory.GetMessage(Text2.Messages2.fj()), this._contentDirectory.GetMessage(Text2.Messages2.fK()), delegate(NativeAlertDialog.AlertResult x)
			{
				switch (x)
				{
					case NativeAlertDialog.AlertResult.Positive:
						this.ShowFallbackPrompt(callback, previousView, nextView, parameter);
						break;
					case NativeAlertDialog.AlertResult.Negative:
						this.ShowAcknowledgeNotice(callback, previousView, nextView, parameter);
						break;
				}
			}).Show();
		}
		private void ShowFallbackPrompt(Action<Context> callback, SettingRecord previousView, SettingRecord nextView, PropertyBag parameter)
		{
			new NativeAlertDialog(string.Empty, this._contentDirectory.LocalizeWithSettings(Text2.Messages2.fp(), parameter), false, this._contentDirectory.GetMessage(Text2.Messages2.fj()), this._contentDirectory.GetMessage(Text2.Messages2.fL()), delegate(NativeAlertDialog.AlertResult x)
			{
				// Positive gives ErrorEvent, Negative reopens ShowChoicePrompt, and any other
				// result is ignored.
				if (x != NativeAlertDialog.AlertResult.Positive)
				{
					if (x != NativeAlertDialog.AlertResult.Negative)
					{
						return;
					}
					this.ShowChoicePrompt(callback, previousView, nextView, parameter);
				}
				else
				{
					callback(new ErrorEvent());
				}
			}).Show();
		}
		/// <summary>
		/// A single-button notice; any result yields StartEvent.
		/// </summary>
		private void ShowAcknowledgeNotice(Action<Context> callback, SettingRecord previousView, SettingRecord nextView, PropertyBag parameter)
		{
			new NativeAlertDialog(string.Empty, this._contentDirectory.LocalizeWithSettings(Text2.Messages2.fQ(), parameter), false, this._contentDirectory.GetMessage(Text2.Messages2.fm()), delegate(NativeAlertDialog.AlertResult x)
			{
				callback(new StartEvent());
			}).Show();
		}
		/// <summary>
		/// Each answer passes through one more notice: Positive ends in StartEvent via
		/// ShowContinueNotice, Negative in StopEvent via ShowDeclineNotice.
		/// </summary>
		private void ShowReviewPrompt(Action<Context> callback, SettingRecord previousView, SettingRecord nextView, PropertyBag parameter)
		{
			new NativeAlertDialog(string.Empty, this._contentDirectory.LocalizeWithSettings(Text2.Messages2.fq(), parameter), false, this._contentDirectory.GetMessage(Text2.Messages2.fj()), this._contentDirectory.GetMessage(Text2.Messages2.fK()), delegate(NativeAlertDialog.AlertResult x)
			{
				switch (x)
				{
					case NativeAlertDialog.AlertResult.Positive:
						this.ShowContinueNotice(callback, previousView, nextView, parameter);
						break;
					case NativeAlertDialog.AlertResult.Negative:
						this.ShowDeclineNotice(callback, previousView, nextView, parameter);
						break;
				}
			}).Show();
		}
		private void ShowContinueNotice(Action<Context> callback, SettingRecord previousView, SettingRecord nextView, PropertyBag parameter)
		{
			new NativeAlertDialog(string.Empty, this._contentDirectory.LocalizeWithSettings(Text2.Messages2.fR(), parameter), false, this._contentDirectory.GetMessage(Text2.Messages2.fm()), delegate(NativeAlertDialog.AlertResult x)
			{
				callback(new StartEvent());
			}).Show();
		}
		private void ShowDeclineNotice(Action<Context> callback, SettingRecord previousView, SettingRecord nextView, PropertyBag parameter)
		{
			new NativeAlertDialog(string.Empty, this._contentDirectory.LocalizeWithSettings(Text2.Messages2.fr(), parameter), false, this._contentDirectory.GetMessage(Text2.Messages2.fm()), delegate(NativeAlertDialog.AlertResult x)
			{
				callback(new StopEvent());
			}).Show();
		}
		/// <summary>
		/// Only Negative continues, to a notice that ends in SkipEvent. Positive and any other
		/// result return without calling the callback, so a Completed notice can end with no event
		/// at all.
		/// </summary>
		private void ShowSkipPrompt(Action<Context> callback, SettingRecord previousView, SettingRecord nextView, PropertyBag parameter)
		{
			new NativeAlertDialog(string.Empty, this._contentDirectory.LocalizeWithSettings(Text2.Messages2.fS(), parameter), false, this._contentDirectory.GetMessage(Text2.Messages2.fK()), this._contentDirectory.GetMessage(Text2.Messages2.fs()), delegate(NativeAlertDialog.AlertResult x)
			{
				if (x != NativeAlertDialog.AlertResult.Negative)
				{
					return;
				}
				this.ShowSkipNotice(callback, previousView, nextView, parameter);
			}).Show();
		}
		private void ShowSkipNotice(Action<Context> callback, SettingRecord previousView, SettingRecord nextView, PropertyBag parameter)
		{
			new NativeAlertDialog(string.Empty, _contentDirectory.LocalizeWithSettings(Text2.Messages2.fT(), parameter), false, this._contentDirectory.GetMessage(Text2.Messages2.fm()), delegate(NativeAlertDialog.AlertResult x)
			{
				callback(new SkipEvent());
			}).Show();
		}
        /// <summary>
        /// Finds the first Structure in category ShortcutKey.Jr whose DisplayName equals the string
        /// from Text2.Messages2.ft(), then walks its Materials in order. The level starts at 1,
        /// rises by one for each Minimum not above value and stops at the first Minimum above it.
        /// With minima 0, 100, 250 and value 120 the count goes to 2, then 3, then stops at 250 and
        /// returns 3. The count is only meaningful if the thresholds are in ascending order. With
        /// no matching Structure or no materials the level is 1.
        /// </summary>
        private int ComputeLevel(long value)
        {
            ReportOptions store = ((TrackerBase)_loader.Hub.a().A<ContactPresenter>()).Store();
            ICollection<Structure> all = store.Section18().FindByCategory(ShortcutKey.Jr);
			// Every element in the category must be a RequirementNode, or the cast inside the
			// lambda throws InvalidCastException.
			Structure gameData = System.Linq.Enumerable.FirstOrDefault<Structure>((IEnumerable<Structure>)all, (x) =>
			                                                 ((RequirementNode)x).DisplayName.Equals(Text2.Messages2.ft()));
            int num = 1;

            if (null != gameData && 0 < gameData.Materials().Count)
            {
                foreach (GroupRecord current in gameData.Materials())
                {
                    if (((Query)current).Minimum <= value)
                    {
                        num++;
                    }
                    else
                    {
                        int result = num;
                        return result;
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// Subtracts from value the Minimum of the last material, in list order, whose Minimum is
        /// strictly below value; with minima 0, 100, 250 and value 120 it returns 20. Because the
        /// test is strict, value 100 selects the 0 threshold and returns 100. When no threshold is
        /// below value, or no Structure is found, value comes back unchanged.
        /// </summary>
        private long ComputeProgress(long value)
        {
            ReportOptions store = ((TrackerBase)_loader.Hub.a().A<ContactPresenter>()).Store();
            ICollection<Structure> all = store.Section18().FindByCategory(ShortcutKey.Jr);
			Structure gameData = System.Linq.Enumerable.FirstOrDefault<Structure>((IEnumerable<Structure>)all, (x) =>
			                                                 ((RequirementNode)x).DisplayName.Equals(Text2.Messages2.ft()));

            if (null != gameData && 0 < gameData.Materials().Count)
            {
                GroupRecord nm = System.Linq.Enumerable.LastOrDefault<GroupRecord>(gameData.Materials(), (GroupRecord x) => 
				                                                 ((Query)x).Minimum < value);
                if (null != nm)
                {
                    value -= ((Query)nm).Minimum;
                }
            }
            return value;
        }
        #endregion
    }
}
