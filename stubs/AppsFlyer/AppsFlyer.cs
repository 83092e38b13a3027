// Stand-in for the AppsFlyer SDK, which is not available here: a plain stand-in with no analytics service behind it;
// settings are kept and tracked events are recorded in a static list.
using System.Collections.Generic;

public static class AppsFlyer
{
    public class TrackedEvent
    {
        public string eventName;
        public Dictionary<string, string> values;
        public string customerUserID;
    }

    public static string AppsFlyerKey { get; private set; }
    public static string AppID { get; private set; }
    public static string CustomerUserID { get; private set; }
    public static bool IsDebug { get; private set; }
    public static bool IsInitialized { get; private set; }
    public static readonly List<TrackedEvent> TrackedEvents = new List<TrackedEvent>();

    public static void setAppsFlyerKey(string key)
    {
        AppsFlyerKey = key;
    }

    public static void setIsDebug(bool shouldEnable)
    {
        IsDebug = shouldEnable;
    }

    public static void setAppID(string appleAppId)
    {
        AppID = appleAppId;
    }

    public static void init(string devKey)
    {
        AppsFlyerKey = devKey;
        IsInitialized = true;
    }

    public static void setCustomerUserID(string id)
    {
        CustomerUserID = id;
    }

    /// <summary>
    /// The real SDK sends the event to the AppsFlyer service; this stub only copies the values,
    /// with the customer user ID as set at call time, into TrackedEvents.
    /// </summary>
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        TrackedEvents.Add(new TrackedEvent
        {
            eventName = eventName,
            values = eventValues == null ? null : new Dictionary<string, string>(eventValues),
            customerUserID = CustomerUserID,
        });
    }
}

public static class AFInAppEvents
{
    public const string REVENUE = "af_revenue";
    public const string CURRENCY = "af_currency";
}
