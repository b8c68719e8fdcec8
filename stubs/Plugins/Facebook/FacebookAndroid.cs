// Stands in for Prime31's FacebookAndroid, the Facebook SDK on Android. There is no Facebook app
// or account here: the session is never valid, a login fails and a dialog fails, each answered
// through the manager given to init on a later frame, and requests are left to the caller
// (babysitRequest answers false).
using System;
using System.Collections.Generic;

namespace Prime31
{
    public static class FacebookAndroid
    {
        private const string NotAvailable = "Facebook is not available on this device";

        private static FacebookManager manager;

        public static void init(FacebookManager facebookManager, bool printKeyHash)
        {
            manager = facebookManager;
        }

        public static void setSessionLoginBehavior(FacebookSessionLoginBehavior loginBehavior)
        {
        }

        public static bool isSessionValid()
        {
            return false;
        }

        public static void loginWithReadPermissions(string[] permissions)
        {
            FacebookManager target = manager;
            if (target) target.Answer(() => target.loginFailed(NotAvailable));
        }

        public static void showDialog(string dialogType, Dictionary<string, string> options)
        {
            FacebookManager target = manager;
            if (target) target.Answer(() => target.dialogFailedWithError(NotAvailable));
        }

        public static void logout()
        {
        }

        /// <summary>False: without the Facebook app the caller sends the request itself.</summary>
        public static bool babysitRequest(bool requiresPublishPermissions, Action afterAuthAction)
        {
            return false;
        }
    }
}
