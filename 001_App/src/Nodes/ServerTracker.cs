/*
 * Sends tracking records built from hk, hM and hL objects to the object returned by hi.c(). The
 * constructor writes its four settings into fields of that same object. Each Track method fills a
 * new record through its setter calls, copies any custom dimensions onto it and submits it with A.
 * When used as a message or value sink, it accepts every kind and reports IsOpen as false.
 */
namespace Nodes
{
    using Text2;
    using Configuration;
    using Networking;
    using App.Scenery;
    using System.Collections.Generic;

    public sealed class ServerTracker : IMessageSink, IValueSink
    {
        public ServerTracker(string name, string mySiteName, string appVer, string urlScheme)
        {
            hi.c().ZY = name;
            hi.c().Zz = mySiteName;
            hi.c().zA = appVer;
            hi.c().za = urlScheme;
        }

        public void TrackPurchase(string name, string screenName, string to, long value, Dictionary<int, string> customDimensions = null)
        {
            hk t;
            t = new hk();
            t.A(name);
            t.a(screenName);
            t.B(to);
            t.A(value);
            this.ApplyCustomDimensions<hk>(t, customDimensions);
            hi.c().A(t);
        }

        public void TrackSignup(string name, string screenName, string screenValue, Dictionary<int, string> customDimensions = null)
        {
            hM t;
            t = new hM();
            t.A(name);
            t.a(screenName);
            t.B(screenValue);
            this.ApplyCustomDimensions<hM>(t, customDimensions);
            hi.c().A(t);
        }

        public void TrackBooleanEvent(string name, bool adultFlag, Dictionary<int, string> customDimensions = null)
        {
            hL t;
            t = new hL();
            t.A(name);
            t.A(adultFlag);
            this.ApplyCustomDimensions<hL>(t, customDimensions);
            hi.c().A(t);
        }

        private void ApplyCustomDimensions<T>(hj<T> action, Dictionary<int, string> customDimensions)
        {
            // A null dictionary adds nothing. Otherwise each pair is applied in the dictionary's
            // enumeration order, with the int key as the first argument.
            if (customDimensions != null)
            {
                foreach (KeyValuePair<int, string> pair in customDimensions)
                {
                    action.A(pair.Key, pair.Value);
                }
            }
        }

        public bool IsOpen
        {
            get
            {
                return false;
            }
        }

        public bool Accept(string kind)
        {
            return true;
        }

        /// <summary>
        /// Deliver, WriteText and WriteNumber have empty bodies, so purchases and values routed
        /// here as a sink are dropped.
        /// </summary>
        public void Deliver(string itemName, string currencyCode, long price, string receipt, string signature)
        {
        }

        public void WriteText(string text)
        {
        }

        public void WriteNumber(long number)
        {
        }
    }
}
