// Stand-in for Unity Analytics (UnityEngine.Analytics): not the real service; events are only kept in a list.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public class SentEvent
    {
        public string Name;
        public Dictionary<string, object> Data;
    }

    public static class Analytics
    {
        /// <summary>The events sent so far, in order.</summary>
        public static readonly List<SentEvent> Events = new List<SentEvent>();

        /// <summary>Keeps a copy of the data: the caller reuses and clears its dictionary.</summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var data = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
            Events.Add(new SentEvent { Name = customEventName, Data = data });
        }

        public static void ResetStandIn() { Events.Clear(); }
    }
}
