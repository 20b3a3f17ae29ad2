/*
 * Gives the Inspector a serializable UnityEvent that passes a GameObject to its listeners.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class GameObjectEvent : UnityEvent<GameObject>
{
}
