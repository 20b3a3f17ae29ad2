using UnityEngine;

public class MovingBlock : MonoBehaviour
{
    public float amplitude = .3f;       // the movement height
    public float speed = 0.5f;           // the movement speed
    public float initialTime;

    /// <summary>
    /// Used as the top of the movement; the block only moves down from here.
    /// </summary>
    Vector3 originalPos;   // the original position of your cube
    float time;           // time parameter affecting the position

    void Start()
    {
        //Store your initial configuration
        originalPos = transform.position;

        time = initialTime;   //Set initial position
    }

    void Update()
    {
        // compute sinusoidally varying height.  Position lower edge of the block
        // with its original position
        float newY = originalPos.y + (Mathf.Cos(time) - 1) * amplitude * 0.5f;

        // Construct the new vector, but use the original X and Z.
        transform.position = new Vector3(originalPos.x, newY, originalPos.z);

        // Update the time for next frame, based on this frame's speed and
        // how much time has passed since the last frame.
        time += Time.deltaTime * speed;
    }
}
