// Stands in for Prime31's FacebookManager: the Facebook SDK's events. FacebookAndroid answers
// through it; there is no Facebook here, so only the failures come.
using System;

namespace Prime31
{
    public class FacebookManager : AbstractManager
    {
        public event Action sessionOpenedEvent;
        public event Action<P31Error> loginFailedEvent;
        public event Action<string> dialogCompletedWithUrlEvent;
        public event Action<P31Error> dialogFailedEvent;

        /// <summary>The SDK's message for a failed login.</summary>
        public void loginFailed(string error)
        {
            if (loginFailedEvent != null) loginFailedEvent(new P31Error(error));
        }

        /// <summary>The SDK's message for a dialog that failed.</summary>
        public void dialogFailedWithError(string error)
        {
            if (dialogFailedEvent != null) dialogFailedEvent(new P31Error(error));
        }
    }
}
