// Stand-in for UnityEngine.Analytics: a custom event is only recorded, in Analytics.Events; nothing is sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>The custom events recorded since the start, in order: name and data.</summary>
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
        }

        internal static void ResetState() { Events.Clear(); }
    }
}
