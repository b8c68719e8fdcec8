/*
 * Shows a feedback poll once, when a statistics value read from the store reaches a threshold. A
 * PlayerPrefs flag records completion. While the flag is clear, the mediator listens for
 * TypesAdded messages. When a message lists StatisticsRecord, it reads the value and compares it
 * with the threshold. On success it sets the flag, opens a DialogPollController over a fresh
 * PollFeedbackData and stops listening. Dialog button events either call the dialog's Root or
 * submit the data and close it. GetContext also closes it.
 */
using System;
using App.Actions;
using App.Scenery;
using App.Threading;
using Configuration;
using Game2;
using Messages;
using Nodes;
using UnityEngine;
using Views;

namespace Features
{
	public sealed class PollFeedbackHandler : ViewMediator<PollFeedbackHandler>
	{
		/// <summary>
		/// Inclusive bound: a value of 1025 shows the poll, while 1024 keeps waiting for the next
		/// StatisticsRecord message.
		/// </summary>
		private readonly long threshold = 1025L;
		private DialogPollController dialog;
		private PollFeedbackData data;

		public override void Activate()
		{
			// A completed poll never subscribes again, so a restarted mediator stays silent once
			// the flag is stored.
			bool completed = this.IsCompleted();
			if (!completed)
			{
				((Context<PollFeedbackHandler>)this).B().Attach(this, new string[]
				{
					EventKey<TypesAdded>.BCc
				});
			}
		}

		public override void HandleMessage(IMessage message)
		{
			bool completed = this.IsCompleted();
			if (!completed)
			{
				TypesAdded typesAdded = message as TypesAdded;
				// Proceeds only for TypesAdded messages whose Types include StatisticsRecord; any
				// other message is ignored.
				bool hasStatistics = typesAdded != null && typesAdded.Types.Contains(typeof(StatisticsRecord));
				if (hasStatistics)
				{
					long value = ((TrackerBase)base.GetName()).Context().Pages().SetHandle(((TrackerBase)base.GetName()).Store().Section2().Find(14u));
					bool reached = value >= this.threshold;
					if (reached)
					{
						// The flag is written before the dialog opens, so later checks skip the
						// poll even if the player closes it without submitting.
						this.SetCompleted(true);
						this.ShowPoll();
						((Context<PollFeedbackHandler>)this).B().Unregister(EventKey<TypesAdded>.BCc, this);
					}
				}
			}
		}

		private void OnDialogEvent(object sender, PayloadEventArgs args)
		{
			switch (args.GetSource())
			{
			// This action calls Root on the dialog again and leaves it open; only TradeClick
			// submits and closes.
			case ButtonAction.tB:
				this.dialog.Root();
				return;
			case ButtonAction.TradeClick:
				this.SubmitFeedback();
				this.ClosePoll();
				return;
			default:
				return;
			}
		}

		public override void GetContext()
		{
			this.ClosePoll();
		}

		/// <summary>
		/// Maps the data fields into the outgoing event: Key becomes Message, Title becomes PollId
		/// and Id becomes Selection.
		/// </summary>
		private void SubmitFeedback()
		{
			((Context<PollFeedbackHandler>)this).b().A(new SelectionMessage
			{
				Selection = new PollEvent
				{
					Message = this.data.Key,
					PollId = this.data.Title,
					Selection = this.data.Id
				}
			});
		}

		private void ShowPoll()
		{
			// The null check keeps a second call from creating a second dialog or a second
			// PollFeedbackData.
			bool notShown = this.dialog == null;
			if (notShown)
			{
				this.data = new PollFeedbackData(Text2.Messages2.hS());
				this.dialog = new DialogPollController(base.GetName(), this.data, Text2.Messages2.hs());
				this.dialog.AddItemsChangedHandler(new EventHandler<PayloadEventArgs>(this.OnDialogEvent));
				this.dialog.Root();
			}
		}

		private void ClosePoll()
		{
			bool shown = this.dialog != null;
			if (shown)
			{
				// The handler is detached before disposal, and the field is cleared so a repeated
				// ClosePoll does nothing.
				this.dialog.RemoveItemsChangedHandler(new EventHandler<PayloadEventArgs>(this.OnDialogEvent));
				this.dialog.Dispose();
				this.dialog = null;
			}
		}

		private bool IsCompleted()
		{
			// A missing key reads as 0, meaning not completed; SetCompleted stores 1 or 0.
			return PlayerPrefs.GetInt(Text2.Messages2.hT(), 0) != 0;
		}

		private void SetCompleted(bool completed)
		{
			PlayerPrefs.SetInt(Text2.Messages2.hT(), completed ? 1 : 0);
		}
	}
}
