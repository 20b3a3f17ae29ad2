/*
 * Holds pickup settings (timer, health, fuel, shield) and prefab and holder references; its Update
 * does nothing.
 */
using Mirror;
using UnityEngine;

public class PickUp : MonoBehaviour
{
	public float timer;
    public float health;
    public float fuel;
    public float shield;
    public GameObject prefab;
    public GameObject holder;

    void Update()
    {
        
    }
}
