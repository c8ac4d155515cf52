/*
 * Holds a ShowTimeline reference so other code can reach it through this object.
 */
using UnityEngine;

public class TimelineContainer : MonoBehaviour
{
    [SerializeField]
    public ShowTimeline m_Timeline;
}
