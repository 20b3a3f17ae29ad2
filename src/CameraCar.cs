using UnityEngine;

/// <summary>
/// The race camera: follows target, or the next track segment in follow when follow_target is
/// off.
/// </summary>
public class CameraCar : MonoBehaviour
{
    public GameObject target;
    public bool follow_target;
    public GameObject follow;
    public Cameras cameras;
    public PhotoMode photoMode;
}
