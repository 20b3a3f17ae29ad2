using UnityEngine;

public class SkyBox : MonoBehaviour
{
    public Material[] skyBox;

    // Start is called before the first frame update
    void Start()
    {
        // The int upper bound is exclusive, so any entry can be picked. An empty array throws.
        RenderSettings.skybox = skyBox[Random.Range(0, skyBox.Length)];
    }
}
