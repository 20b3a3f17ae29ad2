/*
 * Gives the Inspector a serializable UnityEvent that passes the Collision to its listeners.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class CollisionEvent : UnityEvent<Collision>
{
}
