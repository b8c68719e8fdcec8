/*
 * Defines three callback-carrying requests and one handler that routes them by type key to the
 * store session. A plain callback goes to a change observer, a result callback goes to an entry
 * watcher with its mode, and an error callback goes to the checked commit, chained with this
 * handler's own continuation. On the error path, Storage.IsMuted is called before the commit and
 * Storage.IsPlaying after it, whether the commit succeeds or throws.
 */
namespace Messages
{
    public sealed class CallbackRequest : Logging.MessageBase<CallbackRequest>
    {
        public System.Action<bool> Callback;
    }

    public sealed class ResultCallbackRequest : Logging.MessageBase<ResultCallbackRequest>
    {
        public System.Action<bool, Archive.SettingRecord> Callback;

        public Archive.SendStatus Mode;
    }

    public sealed class ErrorCallbackRequest : Logging.MessageBase<ErrorCallbackRequest>
    {
        public System.Action<bool, System.Exception> Callback;
    }
}
namespace Handlers
{
    using CallbackRequest = Messages.CallbackRequest;
    using ResultCallbackRequest = Messages.ResultCallbackRequest;
    using ErrorCallbackRequest = Messages.ErrorCallbackRequest;
    using System;

    internal sealed class CallbackHandler2 : App.Threading.CommandHandler
    {
        private readonly Sessions.StoreSession session;

        public CallbackHandler2(Sessions.StoreSession owner)
        {
            session = owner;
        }

        public override void A(App.Threading.IRequest request)
        {
            try
            {
                if (((App.Threading.IMessage)request).GetKey() == App.Actions.EventKey<ErrorCallbackRequest>.Key)
                {
                    session.Storage.IsMuted();
                    var errorRequest = request as ErrorCallbackRequest;
                    // Delegate addition builds a multicast delegate, so the caller's callback runs
                    // first and OnCommitted runs second with the same arguments.
                    session.Commit(errorRequest.Callback + new Action<bool, Exception>(this.OnCommitted));
                }
                else if (((App.Threading.IMessage)request).GetKey() == App.Actions.EventKey<CallbackRequest>.Key)
                {
                    var callbackRequest = request as CallbackRequest;
                    session.Commit(callbackRequest.Callback);
                }
                else if (((App.Threading.IMessage)request).GetKey() == App.Actions.EventKey<ResultCallbackRequest>.Key)
                {
                    var resultRequest = request as ResultCallbackRequest;
                    session.Read(resultRequest.Callback, resultRequest.Mode);
                }
            }
            catch (Exception ex)
            {
                // Only the error-callback path called IsMuted, so only that path needs the
                // matching IsPlaying here before the fault is wrapped.
                if (((App.Threading.IMessage)request).GetKey() == App.Actions.EventKey<ErrorCallbackRequest>.Key)
                {
                    session.Storage.IsPlaying();
                }
                throw new Sessions.StoreException(Text2.Messages2.CallbackFailed() + ex.Message, ex);
            }
        }

        /// <summary>
        /// On success it plays and refreshes storage and tells the journal it is ready. On failure
        /// it rethrows the given error so it is wrapped as a StoreException like other faults.
        /// </summary>
        private void OnCommitted(bool succeeded, Exception error)
        {
            try
            {
                if (succeeded)
                {
                    session.Storage.Play();
                    session.Storage.Refresh();
                    session.Journal.NotifyReady();
                }
                else
                {
                    throw error;
                }
            }
            catch (Exception ex)
            {
                throw new Sessions.StoreException((Text2.Messages2.CommitFailed()) + ex.Message, ex);
            }
            finally
            {
                session.Storage.IsPlaying();
            }
        }
    }
}
