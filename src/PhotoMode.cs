using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Photo mode of the race camera, switched by the Photo action; while active the car takes no
/// driving input. HiddenShot saves a screenshot with the HUD hidden for that frame.
/// </summary>
public class PhotoMode : MonoBehaviour
{
    public bool active;
    public GameObject hud;

    PlayerActions playerActions;

    void Start()
    {
        playerActions = PlayerActions.CreateWithDefaultBindings();
        if (PlayerPrefs.HasKey("Bindings"))
        {
            playerActions.Load(PlayerPrefs.GetString("Bindings"));
        }
    }

    void Update()
    {
        if (playerActions.Photo.WasPressed)
        {
            active = !active;
        }
    }

    void OnDestroy()
    {
        playerActions.Destroy();
    }

    public void HiddenShot()
    {
        StartCoroutine(Shot());
    }

    IEnumerator Shot()
    {
        bool shown = hud.activeSelf;
        hud.SetActive(false);
        ScreenCapture.CaptureScreenshot(Path.Combine(Application.persistentDataPath, "Screenshots", System.DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".png"));
        yield return null;
        hud.SetActive(shown);
    }
}
