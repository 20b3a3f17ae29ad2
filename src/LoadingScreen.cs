using UnityEngine;

/// <summary>
/// Shown while a scene loads.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
    public static LoadingScreen Instance;

    void Awake()
    {
        Instance = this;
    }

    public void Show(AsyncOperation operation)
    {
    }
}
