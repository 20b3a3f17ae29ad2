using UnityEngine;

/// <summary>
/// The race camera, starting in the last camera mode chosen: sits behind target and looks at it, or
/// at the next track segment in follow when follow_target is off. Smooth eases into place; Simple
/// hands over to a SimpleCamera on the same object.
/// </summary>
public class CameraCar : MonoBehaviour
{
    public GameObject target;
    public bool follow_target = true;
    public GameObject follow;
    public Cameras cameras;
    public PhotoMode photoMode;
    public Vector3 offset = new Vector3(0f, 3f, -8f);
    public float smooth = 5f;

    SimpleCamera simpleCamera;

    void Start()
    {
        simpleCamera = GetComponent<SimpleCamera>();
        GameData gameData = FindObjectOfType<GameData>();
        if (gameData != null)
        {
            cameras = (Cameras)gameData.gameSettings.last_camera;
        }
    }

    void LateUpdate()
    {
        if (simpleCamera != null)
        {
            simpleCamera.enabled = cameras == Cameras.Simple;
        }

        if (target == null || photoMode.active)
        {
            return;
        }

        GameObject look = follow_target || follow == null ? target : follow;
        if (simpleCamera != null && cameras == Cameras.Simple)
        {
            simpleCamera.objectToFollow = target.transform;
            simpleCamera.objectToLookAt = look.transform;
            return;
        }

        Vector3 place = target.transform.position + target.transform.rotation * offset;
        transform.position = cameras == Cameras.Smooth ? Vector3.Lerp(transform.position, place, smooth * Time.deltaTime) : place;
        transform.LookAt(look.transform.position, Vector3.up);
    }
}
