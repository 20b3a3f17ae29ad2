using UnityEngine;
using Multiplayer;

public class Rotator : MonoBehaviour
{

    public int speed = 4;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void FixedUpdate()
    {
        // speed is degrees per second around the local Y axis, applied in the fixed step.
        transform.Rotate(0f, Time.fixedDeltaTime * speed, 0f, Space.Self);
    }
}
