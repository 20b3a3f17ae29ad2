using UnityEngine;

public class Segment : MonoBehaviour
{
    public GameObject path_point;
    // Start is called before the first frame update
    void Start()
    {
        // Falls back to this object when no path point is assigned.
        if(path_point == null) {
            path_point = gameObject;
        }
    }
}
