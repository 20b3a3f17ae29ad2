// SceneA's way to the race: the SceneTransitioner to Race, with the menu music it fades, and the
// LoadingScreen.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void BuildSceneAFlow(Transform canvas)
    {
        GameObject transitioner = Node("SceneTransitioner");
        AudioSource music = transitioner.AddComponent<AudioSource>();
        music.loop = true;
        SceneTransitioner flow = transitioner.AddComponent<SceneTransitioner>();
        typeof(SceneTransitioner).GetField("sceneToTransitionTo", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(flow, "Race");
        flow.music = new List<AudioSource> { music };

        LoadingScreen loading = Node("LoadingScreen").AddComponent<LoadingScreen>();
        loading.panel = Ui<Canvas>("loading", loading.transform).gameObject;
        loading.progress = Ui<Slider>("loading_progress", loading.panel.transform);
        loading.panel.SetActive(false);
    }
}
