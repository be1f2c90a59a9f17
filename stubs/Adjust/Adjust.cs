// Stand-in for the Adjust SDK (com.adjust.sdk): the events that would be sent to Adjust are kept in memory for
// the run.
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        public readonly string eventToken;
        public double? revenue;
        public string currency;

        public AdjustEvent(string eventToken) { this.eventToken = eventToken; }

        public void setRevenue(double amount, string currency)
        {
            revenue = amount;
            this.currency = currency;
        }
    }

    public static class Adjust
    {
        /// <summary>Stand-in only: the events tracked in this run, oldest first.</summary>
        public static readonly List<AdjustEvent> TrackedEvents = new List<AdjustEvent>();

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            lock (TrackedEvents) TrackedEvents.Add(adjustEvent);
        }
    }
}
