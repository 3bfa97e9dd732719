// Stands in for the TUNE attribution SDK: records measured events.
using System.Collections.Generic;

namespace TuneSDK
{
    public struct TuneItem
    {
        public string name;
        public int quantity;
        public double unitPrice;
        public double revenue;
    }

    public class TuneEvent
    {
        public readonly string name;
        public TuneItem[] eventItems;
        public double revenue;
        public string currencyCode;
        public string receipt;
        public string advertiserRefId;

        public TuneEvent(string name)
        {
            this.name = name;
        }
    }

    public static class Tune
    {
        /// <summary>Measured events in order; a session is recorded as an event named "session".</summary>
        public static readonly List<TuneEvent> Events = new List<TuneEvent>();

        /// <summary>
        /// Init and the three setters below have empty bodies, so the ids and flags given to them
        /// are dropped.
        /// </summary>
        public static void Init(string advertiserId, string conversionKey)
        {
        }

        public static void SetExistingUser(bool isExistingUser)
        {
        }

        public static void SetUserId(string userId)
        {
        }

        public static void SetFacebookUserId(string facebookUserId)
        {
        }

        public static void MeasureSession() => Events.Add(new TuneEvent("session"));
        public static void MeasureEvent(TuneEvent tuneEvent) => Events.Add(tuneEvent);
    }
}
