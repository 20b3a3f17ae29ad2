using UnityEngine;

public class CameraShake : MonoBehaviour
{


    public Transform camTransform;

    // How long the object should shake for.
    public float shakeDuration = 0f;

    // Amplitude of the shake. A larger value shakes the camera harder.
    public float shakeAmount = 0.7f;
    public float decreaseFactor = 1.0f;

    Vector3 originalPos;

    void Awake()
    {
        if (camTransform == null)
        {
            camTransform = GetComponent(typeof(Transform)) as Transform;
        }
    }

    void OnEnable()
    {
        // The rest position is taken on enable; any other local move of camTransform is undone
        // each frame when no shake is running.
        originalPos = camTransform.localPosition;
    }

    void Update()
    {
        if (shakeDuration > 0)
        {
            // Offset is random within a sphere of radius shakeAmount.
            camTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;

            // With shakeDuration 0.5 and decreaseFactor 1 the shake lasts half a second.
            shakeDuration -= Time.deltaTime * decreaseFactor;
        }
        else
        {
            shakeDuration = 0f;
            camTransform.localPosition = originalPos;
        }
    }
}
