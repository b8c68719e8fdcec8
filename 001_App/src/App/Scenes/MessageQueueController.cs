/*
 * Queues callback requests and opens a URL for each one in turn. A request that arrives at an
 * empty queue opens its URL at once. A StopRequest completes the head: it runs its callback,
 * dispatches its State, and opens the next URL. When a PixtelSmsPaymentController is present,
 * requests are queued and their callbacks run immediately instead of opening a URL. Both paths
 * fetch record 7954 when the State is a HintController and that record is not buffered.
 */
using System.Collections.Generic;
using App.Actions;
using App.Core;
using App.Threading;
using Commands;
using Configuration;
using Features;
using Hud;
using Logging;
using Nodes;
using Text2;

namespace App.Scenes
{
	internal sealed class MessageQueueController : ViewMediator<MessageQueueController>
	{
		private const uint HintRecordId = 7954u;
		private readonly string defaultUrl;
		private UrlOpener urlOpener;
		private readonly object syncRoot = new object();
		private readonly Queue<CallbackRequest> pending = new Queue<CallbackRequest>();

		public MessageQueueController(string o)
		{
			urlOpener = new UrlOpener(false);
			defaultUrl = o;
		}

		public override void Activate()
		{
			((Context<MessageQueueController>)this).B().Attach(this, new [] { EventKey<StopRequest>.BCc, EventKey<CallbackRequest>.BCc });
		}

		public override void HandleMessage(IMessage value)
		{
			if (EventKey<StopRequest>.BCc == ((IMessage)value).GetKey()) {
				CompleteCurrent();
				return;
			}
			if (EventKey<CallbackRequest>.BCc == ((IMessage)value).GetKey()) {
				CallbackRequest request = value as CallbackRequest;
				// In this branch no URL is opened and OnComplete runs right after queueing.
				if (((Context<MessageQueueController>)this).B().Has<PixtelSmsPaymentController>()) {
					lock (syncRoot) {
						pending.Enqueue(request);
					}
					PixtelSmsPaymentController.OnSessionChanged(EventBus.SessionChangedEvent.BNp);
					if (request.State is HintController && null == (Sessions.MessageBase)((TrackerBase)base.GetName()).Context().Buffers().GetByHandle(HintRecordId)) {
						((Context<MessageQueueController>)this).b().A(new FetchRecordsCommand {
						      StartIndex = HintRecordId,
						      Step = 1L
						}
						                   );
					}
					if (null != request.OnComplete) {
						request.OnComplete();
					}
				} else {
					Log.Notice(Messages2.JD() + request.Title);
					if (request.State is HintController && null == (Sessions.MessageBase)((TrackerBase)base.GetName()).Context().Buffers().GetByHandle(HintRecordId)) {
						((Context<MessageQueueController>)this).b().A(new FetchRecordsCommand {
						      StartIndex = HintRecordId,
						      Step = 1L
						}
						               );
					}
					lock (syncRoot) {
						pending.Enqueue(request);
						// A count of 1 means nothing was pending; otherwise this URL waits for
						// CompleteCurrent to reach it.
						if (1 == pending.Count) {
							OpenLink(request.Title, request.IsEnabled);
						}
					}
				}
			}
		}

		public override void GetContext()
		{
			if (null != urlOpener) {
				urlOpener.Dispose();
				urlOpener = null;
			}
			base.GetContext();
		}

		/// <summary>
		/// An empty title falls back to defaultUrl. When p is false, the MathUtil.a() value is
		/// appended after a separator, which is chosen by whether the URL already contains the
		/// first marker string.
		/// </summary>
		private void OpenLink(string o, bool p)
		{
			if (string.IsNullOrEmpty(o)) {
				o = defaultUrl;
			}
			if (!p && !string.IsNullOrEmpty(o)) {
				if (o.Contains(Messages2.Jd())) {
					o = o + Messages2.JE() + MathUtil.a();
				} else {
					o = o + Messages2.Jd() + MathUtil.a();
				}
			}
			urlOpener.OpenUrl(o);
		}

		/// <summary>
		/// An empty queue makes this a no-op. Otherwise the next head's URL opens only after the
		/// completed request's callback and dispatch.
		/// </summary>
		private void CompleteCurrent()
		{
			lock (syncRoot) {
				if (pending.Count > 0) {
					var request = pending.Dequeue();
					if (null != request.OnComplete) {
						request.OnComplete();
					}
					((Dispatcher)((ServiceLocator<TrackerBase>)base.GetName()).A()).A(new ValueRequest { Payload = request.State });
					if (pending.Count > 0) {
						OpenLink(pending.Peek().Title, pending.Peek().IsEnabled);
					}
				}
			}
		}
	}
}
