// Stand-in for the GameAnalytics SDK (GA): no analytics service is reached; each event is printed.
using UnityEngine;

public static class GA
{
    public static class API
    {
        public static class Design
        {
            public static void NewEvent(string eventName)
            {
                Debug.Log("GA design event " + eventName);
            }
        }
    }
}
