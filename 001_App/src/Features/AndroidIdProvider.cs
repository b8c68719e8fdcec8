/*
 * Listens for Hud.EventPayload messages and, when one carries the name held in eventName,
 * dispatches a Hud.CallbackRequest whose Title is a string returned by a static Java method. The
 * string is fetched through UnityEngine.AndroidJavaClass on the first matching event and cached in
 * installerName, so later matches reuse it without another Java call. Activate must run first,
 * because it attaches this mediator to the event key.
 */
namespace Features
{
    sealed class AndroidIdProvider : global::Nodes.ViewMediator<AndroidIdProvider>
    {
        public AndroidIdProvider()
        {
        }

        #region ViewMediator Members
        public override void Activate()
        {
            ((global::App.Actions.Context<AndroidIdProvider>)this).B().Attach(this, new[] { global::App.Actions.EventKey<global::Hud.EventPayload>.BCc });
        }

        public override void HandleMessage(global::App.Threading.IMessage message)
        {
            if (global::App.Actions.EventKey<global::Hud.EventPayload>.BCc == ((global::App.Threading.IMessage)message).GetKey())
            {
                var payload = message as global::Hud.EventPayload;
                if (string.Equals(eventName, payload.Name))
                {
                    // A failed or empty lookup leaves the field empty, so the Java call is tried
                    // again on the next matching event.
                    if (string.IsNullOrEmpty(installerName))
                    {
                        try
                        {
                            using (var javaClass = new UnityEngine.AndroidJavaClass(global::Text2.Messages2.Ih()))
                            {
                                installerName = javaClass.CallStatic<string>(global::Text2.Messages2.II());
                            }
                        }
                        catch (System.Exception exception)
                        {
                            // The exception is logged and swallowed, and nothing is dispatched for
                            // this event because the string stays empty.
                            Log.Error(global::Text2.Messages2.Ii(), exception);
                        }
                    }
                    if (false == string.IsNullOrEmpty(installerName))
                    {
                        ((global::Logging.Dispatcher)((global::App.Actions.Context<AndroidIdProvider>)this).B()).A(new global::Hud.CallbackRequest
                        {
                            Title = installerName,
                            OnComplete = () =>
                            {
                            }
                        });
                    }
                }
            }
        }
        #endregion

        readonly string eventName = global::Text2.Messages2.IH();
        string installerName;
    }
}
