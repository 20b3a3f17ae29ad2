// SceneA's way to the race: the SceneTransitioner to Race, with the menu music it fades, the row of
// the server that settings.json names, and the LoadingScreen.
using System.Collections.Generic;
using System.Reflection;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The transitioner's music source loops, and it is the only entry in the list of music the
    /// transitioner fades.
    /// </summary>
    static void BuildSceneAFlow(Transform canvas)
    {
        GameObject transitioner = Node("SceneTransitioner");
        AudioSource music = transitioner.AddComponent<AudioSource>();
        music.loop = true;
        SceneTransitioner flow = transitioner.AddComponent<SceneTransitioner>();
        // sceneToTransitionTo is private, so it is set by reflection. If the field were renamed,
        // GetField would return null and SetValue would throw.
        typeof(SceneTransitioner).GetField("sceneToTransitionTo", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(flow, "Race");
        flow.music = new List<AudioSource> { music };

        // Reads the settings text asset from Resources as JSON. SimpleJSON converts each node to
        // the string or number the field needs; missing keys give empty nodes.
        JSONNode settings = JSON.Parse(Resources.Load<TextAsset>("settings").text);
        ServerListItem server = Ui<ServerListItem>("server", canvas);
        server.sever_name = Label("sever_name", server.transform, settings["server"]["display_name"]);
        server.server_state = Label("server_state", server.transform);
        server.connected_players = Label("connected_players", server.transform);
        server.max_players = Label("max_players", server.transform, settings["match"]["max_players"]);
        server.host = settings["server"]["host"];
        server.port = settings["server"]["port"];

        LoadingScreen loading = Node("LoadingScreen").AddComponent<LoadingScreen>();
        loading.panel = Ui<Canvas>("loading", loading.transform).gameObject;
        loading.progress = Ui<Slider>("loading_progress", loading.panel.transform);
        // The loading panel is its own Canvas under LoadingScreen and starts hidden.
        loading.panel.SetActive(false);
    }
}
