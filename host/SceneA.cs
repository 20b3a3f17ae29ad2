// The menu scene, SceneA.
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    static void BuildSceneA()
    {
        Node("MasterManager").AddComponent<MasterManager>();
        Node("EventSystem").AddComponent<EventSystem>();
        Transform canvas = Ui<Canvas>("Canvas", null).transform;

        GameData gameData = Node("GameData").AddComponent<GameData>();
        gameData.masterMixer = new AudioMixer();
        Transform settings = Ui<RectTransform>("settings", canvas).gameObject.transform;
        settings.gameObject.SetActive(false);
        gameData.settings = settings.gameObject;
        gameData.resolution = Ui<Dropdown>("resolution", settings).gameObject;
        gameData.quality = Ui<Dropdown>("quality", settings).gameObject;
        gameData.LogDebug = Node("LogDebug", canvas, false);
        gameData.FPSCounter = Node("FPSCounter", canvas, false);
        gameData.scaleValue = Label("scaleValue", settings);
        gameData.scale = Ui<Slider>("scale", settings);
        gameData.scale.minValue = 1;
        gameData.scale.maxValue = 4;
        gameData.volume = Ui<Slider>("volume", settings);
        gameData.fullscreen = Ui<Toggle>("fullscreen", settings);
        gameData.debug = Ui<Toggle>("debug", settings);
        gameData.rearView = Ui<Toggle>("rearView", settings);
        gameData.radarView = Ui<Toggle>("radarView", settings);
        gameData.settings_close = Ui<Button>("settings_close", settings);

        MenuManager menu = Node("MenuManager").AddComponent<MenuManager>();
        menu.base_menu = Ui<RectTransform>("base_menu", canvas).gameObject;
        Transform baseMenu = menu.base_menu.transform;
        menu.username = Label("username", baseMenu);
        menu.level = Label("level", baseMenu);
        menu.rank = Label("rank", baseMenu);
        menu.hostAddr = Label("hostAddr", baseMenu);
        menu.play = Ui<Button>("play", baseMenu);
        menu.premium = Node("premium", canvas, false);
        menu.success = Node("success", canvas, false);
        menu.car_holder = Node("car_holder");
        menu.car_holder.AddComponent<Rotator>();
        BuildSceneAFlow(canvas);
        BuildSceneAExtras(canvas);
    }
}
