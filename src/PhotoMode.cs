using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Photo mode of the race camera; while active the car takes no driving input. HiddenShot saves a
/// screenshot with the HUD hidden for that frame.
/// </summary>
public class PhotoMode : MonoBehaviour
{
    public bool active;
    public GameObject hud;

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
