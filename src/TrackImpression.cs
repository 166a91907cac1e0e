/*
 * Sends the eventName analytics event on every enable; an empty name sends nothing.
 */
using UnityEngine;

public class TrackImpression : MonoBehaviour
{
    public string eventName;

    void OnEnable()
    {
        if (string.IsNullOrEmpty(eventName))
        {
            return;
        }

        AnalyticsProvider.CustomEvent(eventName);
    }
}
