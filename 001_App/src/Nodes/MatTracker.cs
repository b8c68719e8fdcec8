/*
 * Reports purchases and named actions through MATBinding, and also acts as a sink for purchase
 * deliveries and two side values. Action names pass through an optional map that swaps a known
 * name for its integer index as text. Deliver converts the price from micro-units. Depending on
 * the verbose flag, it then sends either a plain revenue action or a one-item event. The one-item
 * event carries the values stored by WriteText and WriteNumber, so in verbose mode those should be
 * written before Deliver.
 */
namespace Nodes
{
    using Text2;
    using Configuration;
    using App.Threading;
    using App.Scenery;
    using System;
    using System.Collections.Generic;

    public sealed class MatTracker : IMessageSink, IValueSink
    {
        /// <summary>
        /// Set once in the constructor. It selects the itemized path in Deliver and is also what
        /// IsOpen returns.
        /// </summary>
        private readonly bool verbose;
        private string attribute1;
        /// <summary>
        /// Starts empty, so names pass through unchanged until SetEventIdMap is called.
        /// </summary>
        private Dictionary<string, int> eventIdMap = new Dictionary<string, int>();
        private long attribute2;

        public MatTracker(string advertiserId, string appName, string siteId, bool isVerbose = false)
        {
            MATBinding.Init(advertiserId, appName);
            MATBinding.SetSiteId(siteId);
            this.verbose = isVerbose;
        }

        public void SetEventIdMap(Dictionary<string, int> customEventId2ItemIndex)
        {
            if (customEventId2ItemIndex == null)
            {
                throw new ArgumentNullException(Messages2.adY());
            }
            // Stores the caller's dictionary itself, so later changes the caller makes to it
            // affect lookups here.
            this.eventIdMap = customEventId2ItemIndex;
        }

        public void SetEventAttribute1(string value)
        {
            MATBinding.SetEventAttribute1(value);
        }

        public void MeasureSession()
        {
            MATBinding.MeasureSession();
        }

        public void MeasureAction(string action, string refId = null)
        {
            action = this.ResolveEventId(action);
            // A null refId selects the call without a reference id.
            if (refId != null)
            {
                MATBinding.MeasureActionWithRefId(action, refId);
            }
            else
            {
                MATBinding.MeasureAction(action);
            }
        }

        public void MeasureDefaultAction()
        {
            string action = Messages2.ady();
            this.MeasureAction(action, null);
        }

        public void MeasureActionWithValue(long itemIndex, string itemId = null)
        {
            // The index is sent as the event attribute before the action is measured.
            this.SetEventAttribute1(itemIndex.ToString());
            string action = Messages2.adZ();
            this.MeasureAction(action, itemId);
        }

        private void MeasureRevenue(E.MeasureEventType eventType, double revenue = 0.0, string currencyCode = "USD", string refId = null)
        {
            // Does nothing unless eventType is the enum's default (zero) value. A null refId is
            // sent as an empty string.
            if (eventType == default(E.MeasureEventType))
            {
                string action = this.ResolveEventId(Messages2.adz());
                MATBinding.MeasureActionWithRevenue(action, revenue, currencyCode, refId ?? string.Empty);
            }
        }

        private void MeasureItems(E.MeasureEventType eventType, double revenue = 0.0, string currencyCode = "USD", string itemName = null, string receipt = null, string signature = null)
        {
            // Builds a single item with quantity 1, so its unit price and its revenue are the same
            // value.
            MATItem[] items = new MATItem[] { new MATItem() };
            items[0].name = itemName;
            items[0].unitPrice = revenue;
            items[0].quantity = 1;
            items[0].attribute1 = this.attribute1;
            // Sends "0" when WriteNumber has not been called, and attribute1 is null until
            // WriteText is called.
            items[0].attribute2 = this.attribute2.ToString();
            items[0].revenue = revenue;
            MATBinding.SetEventAttribute1(this.attribute1);
            MATBinding.SetEventAttribute2(this.attribute2.ToString());
            string eventId = this.ResolveEventId(Messages2.adz());
            MATBinding.MeasureActionWithEventItems(eventId, items, items.Length, null, 0.0, currencyCode, (int) eventType, receipt, signature);
        }

        private string ResolveEventId(string eventId)
        {
            int itemIndex;
            // Example: if the map holds "buy" with value 3, "buy" becomes "3". Names not in the
            // map are returned as given.
            if (this.eventIdMap.TryGetValue(eventId, out itemIndex))
            {
                eventId = itemIndex.ToString();
            }
            return eventId;
        }

        public bool Accept(string kind)
        {
            return true;
        }

        public void Deliver(string itemName, string currencyCode, long price, string receipt, string signature)
        {
            // The price is in millionths of a unit, so 1990000 becomes 1.99.
            double revenue = price * 1E-06;
            if (!this.verbose)
            {
                this.MeasureRevenue(E.MeasureEventType.lI, revenue, currencyCode, null);
            }
            else
            {
                this.MeasureItems(E.MeasureEventType.lI, revenue, currencyCode, itemName, receipt, signature);
            }
        }

        public void WriteText(string text)
        {
            this.attribute1 = text;
        }

        public void WriteNumber(long number)
        {
            this.attribute2 = number;
        }

        public bool IsOpen
        {
            get
            {
                return this.verbose;
            }
        }
    }
}
