/*
 * Writes account settings and two false flags into the object returned by hC.A(), and forwards
 * events and items to members of HostContext.B(). As a sink it accepts only two message kinds.
 * Each delivered purchase becomes an item record whose amount is derived from the price. Written
 * text and number values are ignored.
 */
namespace Nodes
{
    using Text2;
    using Configuration;
    using Hud;
    using Networking;
    using App.Scenery;

    public sealed class UnityTracker : IMessageSink, IValueSink
    {
        public UnityTracker(string account, string name, string accountCurrency, string engagementCurrency)
        {
            hC.A().xy = account;
            hC.A().xZ = name;
            hC.A().xz = accountCurrency;
            hC.A().YA = engagementCurrency;
            hC.A().YL = false;
            hC.A().Yj = false;
        }

        public void TrackEvent(string eventName)
        {
            HostContext.B().aZn.A(eventName);
        }

        public void TrackEventWithValue(string eventName, float value)
        {
            HostContext.B().aZn.A(eventName, value);
        }

        public void TrackItem(string itemName, string category, int amount)
        {
            HostContext.B().aZO.A(itemName, category, amount);
        }

        private void Truncate(int maxLength, ref string text)
        {
            // Strings no longer than maxLength are left unchanged.
            if (text.Length > maxLength)
            {
                text = text.Substring(0, maxLength);
            }
        }

        private void Truncate(int maxLength, ref string first, ref string second)
        {
            if (first.Length > maxLength)
            {
                first = first.Substring(0, maxLength);
            }
            // The second string gets whatever length the first leaves. With maxLength 10, an
            // 8-character first allows 2 characters of second. A 12-character first is cut to 10,
            // and second becomes empty.
            int length = maxLength - first.Length;
            if (length > 0)
            {
                if (second.Length > length)
                {
                    second = second.Substring(0, length);
                }
            }
            else
            {
                second = string.Empty;
            }
        }

        public bool Accept(string kind)
        {
            // Any kind other than these two is rejected, so Deliver should only be reached for
            // them.
            return ((kind == Messages2.HV()) || (kind == Messages2.db()));
        }

        public void Deliver(string itemName, string currencyCode, long price, string receipt, string signature)
        {
            // Scales the price down by 10,000 and truncates toward zero, so 1990000 gives 199.
            int num = (int) (price * 0.0001);
            // The item name is wrapped in a format string, and the currency code is passed in the
            // category position.
            this.TrackItem(string.Format(Messages2.Hv(), itemName), currencyCode, num);
        }

        public void WriteText(string text)
        {
        }

        public void WriteNumber(long number)
        {
        }

        public bool IsOpen
        {
            get
            {
                return false;
            }
        }
    }
}
