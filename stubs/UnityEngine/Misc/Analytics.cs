// Stand-in for Unity's Analytics service: there is no service here; CustomEvent logs the event's name and
// data (Debug.Log), e.g. "Analytics: LevelComplete_X {name=X, outcome=Win, timer0=12}", and reports Ok.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized,
        AnalyticsDisabled,
        TooManyItems,
        SizeLimitReached,
        TooManyRequests,
        InvalidData,
        UnsupportedPlatform,
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var data = eventData == null
                ? ""
                : string.Join(", ", eventData.Select(pair => pair.Key + "=" + System.Convert.ToString(pair.Value, CultureInfo.InvariantCulture)));
            Debug.Log("Analytics: " + customEventName + " {" + data + "}");
            return AnalyticsResult.Ok;
        }
    }
}
