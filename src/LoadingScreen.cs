using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown while a scene loads; kept across the load and hidden once the operation is done.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
    public static LoadingScreen Instance;
    public GameObject panel;
    public Slider progress;

    AsyncOperation operation;

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void Show(AsyncOperation operation)
    {
        this.operation = operation;
        panel.SetActive(true);
    }

    void Update()
    {
        if (operation == null)
        {
            return;
        }

        progress.value = operation.progress;
        if (operation.isDone)
        {
            operation = null;
            panel.SetActive(false);
        }
    }
}
