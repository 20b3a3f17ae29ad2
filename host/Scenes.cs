// The scenes, built in code the way the scene files would hold them: objects, components, field
// values and prefabs, with blank placeholders for art.
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("Startup", BuildStartup);
        Engine.RegisterScene("SceneA", BuildSceneA);
        Engine.RegisterScene("Race", BuildRace);
    }

    static GameObject Node(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static T Ui<T>(string name, Transform parent) where T : Component
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        Text label = Ui<Text>(name, parent);
        label.text = text;
        return label;
    }

    static void BuildStartup()
    {
        Node("StartupSceneManager").AddComponent<StartupSceneManager>();
    }
}
