/*
 * Drifts the object around its local X/Z plane. Start picks a random velocity per axis within
 * ±velocidadMax, and each Update adds it to the local position, redrawing the velocity toward the
 * inside whenever a bound is passed.
 */
using System;
using UnityEngine;

public class RandomShake : MonoBehaviour
{
    public float velocidadMax;
    public float xMax;
    public float zMax;
    public float xMin;
    public float zMin;

    private float x;
    private float z;
    private float tiempo = 0;
    private float angulo;
    private Quaternion quaternion;
    void Start()
    {
        x = UnityEngine.Random.Range(-velocidadMax, velocidadMax);
        z = UnityEngine.Random.Range(-velocidadMax, velocidadMax);
    }
    void Update()
    {
        tiempo = tiempo + Time.deltaTime;
        // Example: with xMax 5 and velocidadMax 0.2, once x exceeds 5 the X velocity is redrawn in
        // [-0.2, 0], so the object heads back or stands still on a 0 draw.
        if (transform.localPosition.x > xMax)
        {
            x = UnityEngine.Random.Range(-velocidadMax, 0.0f);
        }
        if (transform.localPosition.x < xMin)
        {
            x = UnityEngine.Random.Range(0.0f, velocidadMax);
        }
        if (transform.localPosition.z > zMax)
        {
            z = UnityEngine.Random.Range(-velocidadMax, 0.0f);
        }
        if (transform.localPosition.z < zMin)
        {
            z = UnityEngine.Random.Range(0.0f, velocidadMax);
        }
        transform.localPosition = new Vector3(transform.localPosition.x + x, transform.localPosition.y, transform.localPosition.z + z);
    }
}
