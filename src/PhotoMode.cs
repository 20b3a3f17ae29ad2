using UnityEngine;

/// <summary>
/// Photo mode of the race camera; while active the car takes no driving input.
/// </summary>
public class PhotoMode : MonoBehaviour
{
    public bool active;

    public void HiddenShot()
    {
    }
}
