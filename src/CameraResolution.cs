/*
 * Gives the camera a new render texture scaled from either the raw image's texture size or the
 * screen size by resolution_scaling percent, and shows it in the raw image.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraResolution : MonoBehaviour
{
    public RawImage rawImage;
    public bool use_original;
    public GameData gameData;
    float p_width;
    float p_height;

    void Start()
    {
        if (use_original)
        {
            p_width = rawImage.texture.width; 
            p_height = rawImage.texture.height;
        }
        else
        {
           p_width = Screen.width;
            p_height= Screen.height;
        }

        gameData = FindObjectOfType<GameData>();

        // Releases any existing target texture before it is replaced.
        if (GetComponent<Camera>().targetTexture !=null)
        {
            GetComponent<Camera>().targetTexture.Release();
        }

        // 1920 pixels at 50 percent scaling gives a width of 960; the cast truncates fractions.
        float rw = p_width * (gameData.gameSettings.resolution_scaling / 100.0f);
        float rh = p_height * (gameData.gameSettings.resolution_scaling / 100.0f);
        GetComponent<Camera>().targetTexture = new RenderTexture((int) rw, (int)rh, 24);
        rawImage.texture = GetComponent<Camera>().targetTexture;
    }
}
