/*
 * Gives the Inspector a serializable UnityEvent that passes an ArcadeCarControl to its listeners.
 */
using UnityEngine.Events;

[System.Serializable]
public class ArcadeCarControlEvent : UnityEvent<ArcadeCarControl>
{
}
