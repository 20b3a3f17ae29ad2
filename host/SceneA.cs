// The menu scene, SceneA.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds the menu: settings panel and GameData, control rebinding list, main menu, shop and
    /// garage over all car models, daily challenges and rewards, then the flow and extra objects on
    /// the same canvas.
    /// </summary>
    static void BuildSceneA()
    {
        Transform master = Node("MasterManager").transform;
        master.gameObject.AddComponent<MasterManager>();
        Node("EventSystem").AddComponent<EventSystem>();
        Transform canvas = Ui<Canvas>("Canvas", null).transform;

        // GameData sits under MasterManager and holds every settings control, so the listeners
        // below can route each change to it.
        GameData gameData = Node("GameData", master).AddComponent<GameData>();
        gameData.masterMixer = new AudioMixer();
        Transform settings = Ui<RectTransform>("settings", canvas).gameObject.transform;
        // The settings panel starts hidden. settings_close hides it again; GameData keeps it in
        // its settings field.
        settings.gameObject.SetActive(false);
        gameData.settings = settings.gameObject;
        Dropdown resolution = Ui<Dropdown>("resolution", settings);
        Dropdown quality = Ui<Dropdown>("quality", settings);
        gameData.resolution = resolution.gameObject;
        gameData.quality = quality.gameObject;
        // The log and FPS overlays start inactive under the canvas.
        gameData.LogDebug = Node("LogDebug", canvas, false);
        gameData.FPSCounter = Node("FPSCounter", canvas, false);
        gameData.scaleValue = Label("scaleValue", settings);
        gameData.scale = Ui<Slider>("scale", settings);
        // The UI scale slider runs from 1 to 4; the other sliders keep Unity's default range of 0
        // to 1.
        gameData.scale.minValue = 1;
        gameData.scale.maxValue = 4;
        gameData.volume = Ui<Slider>("volume", settings);
        gameData.fullscreen = Ui<Toggle>("fullscreen", settings);
        gameData.debug = Ui<Toggle>("debug", settings);
        gameData.rearView = Ui<Toggle>("rearView", settings);
        gameData.radarView = Ui<Toggle>("radarView", settings);
        gameData.settings_close = Ui<Button>("settings_close", settings);
        // Each listener ignores the new value and passes the control itself, so the GameData
        // handlers read the value from the control.
        resolution.onValueChanged.AddListener(_ => gameData.ChangeResolution(resolution));
        quality.onValueChanged.AddListener(_ => gameData.ChangeQuality(quality));
        gameData.scale.onValueChanged.AddListener(_ => gameData.ScaleChange(gameData.scale));
        gameData.volume.onValueChanged.AddListener(_ => gameData.ChangeVolume(gameData.volume));
        gameData.fullscreen.onValueChanged.AddListener(_ => gameData.ToggleFullScreen(gameData.fullscreen));
        gameData.debug.onValueChanged.AddListener(_ => gameData.ToggleDebug(gameData.debug));
        gameData.rearView.onValueChanged.AddListener(_ => gameData.ToggleRear(gameData.rearView));
        gameData.radarView.onValueChanged.AddListener(_ => gameData.ToggleRadar(gameData.radarView));
        gameData.settings_close.onClick.AddListener(() => settings.gameObject.SetActive(false));

        PlayerControls controls = Ui<PlayerControls>("controls", settings);
        // The row is a template built at the scene root, not in the list.
        UI_Controls row = Node("control").AddComponent<UI_Controls>();
        row.control_name = Label("control_name", row.transform);
        row.control_keyboard = Label("control_keyboard", row.transform);
        row.control_gamepad = Label("control_gamepad", row.transform);
        row.change_keyboard = Ui<Button>("change_keyboard", row.transform);
        row.change_gamepad = Ui<Button>("change_gamepad", row.transform);
        // controls.uic is the UI_Controls on the object Engine.Prefab returns, not the row built
        // above. controls_list is where the rows for each control go.
        controls.uic = Engine.Prefab(row.gameObject).GetComponent<UI_Controls>();
        controls.uic_holder = Ui<RectTransform>("controls_list", controls.transform).gameObject;
        controls.save = Ui<Button>("save", controls.transform);
        controls.load = Ui<Button>("load", controls.transform);
        controls.reset = Ui<Button>("reset", controls.transform);
        controls.change = Label("change", controls.transform, "Controls");

        MenuManager menu = Node("MenuManager").AddComponent<MenuManager>();
        menu.base_menu = Ui<RectTransform>("base_menu", canvas).gameObject;
        Transform baseMenu = menu.base_menu.transform;
        menu.username = Label("username", baseMenu);
        menu.level = Label("level", baseMenu);
        menu.rank = Label("rank", baseMenu);
        menu.hostAddr = Label("hostAddr", baseMenu);
        menu.play = Ui<Button>("play", baseMenu);
        // Popups are labels with their message set, hidden until shown.
        menu.premium = Popup("premium", canvas, "Premium version only");
        menu.success = Popup("success", canvas, "Code accepted");
        // car_holder turns through its Rotator, and the ShopManager node under it parents all the
        // car models, so they turn with it.
        menu.car_holder = Node("car_holder");
        menu.car_holder.AddComponent<Rotator>();

        Transform shop = Node("ShopManager", menu.car_holder.transform).transform;
        List<CarCustomization> cars = new List<CarCustomization>();
        // Builds models 0 to 17. Cars 0, 4 and 5 have no front, back or middle parts, and car 17
        // is flagged premium.
        for (int i = 0; i < car_count; i++)
        {
            cars.Add(CarModel(i, shop));
        }
        // The item template carries six placeholder icons. It is turned into one prefab shared by
        // the shop, the garage and the reward window.
        Item item = Node("item").AddComponent<Item>();
        item.icon = Ui<Image>("icon", item.transform);
        item.icons = new List<Sprite> { new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite() };
        item.button = Ui<Button>("button", item.transform);
        item.blocked = Ui<Button>("blocked", item.transform);
        item.id = Label("id", item.transform);
        GameObject item_prefab = Engine.Prefab(item.gameObject);

        ShopManager shopManager = shop.gameObject.AddComponent<ShopManager>();
        GarageManager garage = shop.gameObject.AddComponent<GarageManager>();
        // ShopManager gets its own empty list, while the garage and RewardManager share the same
        // list of the 18 models.
        shopManager.carCustomization = new List<CarCustomization>();
        shopManager.item_holder = Ui<RectTransform>("shop", canvas).gameObject;
        // Each chained assignment gives ShopManager and GarageManager the same object, so both
        // drive one item prefab and one set of effect prefabs.
        shopManager.item_prefab = garage.item_prefab = item_prefab;
        shopManager.vfx_preview = garage.vfx_preview = Engine.Prefab(Node("vfx_preview"));
        shopManager.vfx_delete = garage.vfx_delete = Engine.Prefab(Node("vfx_delete"));
        shopManager.vfx_buy = garage.vfx_buy = Engine.Prefab(Node("vfx_buy"));
        shopManager.vfx_equip = garage.vfx_equip = Engine.Prefab(Node("vfx_equip"));
        shopManager.rank_reward = Popup("rank_reward", canvas, "Rank reward");
        shopManager.level_reward = Popup("level_reward", canvas, "Level reward");
        shopManager.new_reward = Popup("new_reward", canvas, "New reward");

        // The segment template is built inactive before it becomes the garage's segment prefab.
        GarageSegment segment = Node("segment", null, false).AddComponent<GarageSegment>();
        segment.header = Label("header", segment.transform);
        segment.item_holder = Ui<RectTransform>("items", segment.transform).gameObject;
        garage.segment_prefab = Engine.Prefab(segment.gameObject);
        garage.segment_holder = Ui<RectTransform>("garage", canvas).gameObject;
        garage.item_holder = new List<GarageSegment>();
        garage.carCustomization = cars;

        ChallengeManager challenges = Node("ChallengeManager").AddComponent<ChallengeManager>();
        ChallengeItem challenge = Node("challenge").AddComponent<ChallengeItem>();
        challenge.label = Label("label", challenge.transform);
        challenge.progress = Ui<Slider>("progress", challenge.transform);
        // Challenge progress runs from Unity's default minimum of 0 up to 100.
        challenge.progress.maxValue = 100;
        challenges.item_prefab = Engine.Prefab(challenge.gameObject);
        challenges.item_master = Ui<RectTransform>("daily", canvas).gameObject;
        challenges.item_holder = Ui<RectTransform>("challenges", challenges.item_master.transform).gameObject;
        // The challenge manager gets a reference to the shop manager.
        challenges.shopManager = shopManager;

        RewardManager rewards = Node("RewardManager").AddComponent<RewardManager>();
        rewards.reward_window = Ui<RectTransform>("reward_window", canvas).gameObject;
        rewards.item_holder = Ui<RectTransform>("reward_items", rewards.reward_window.transform).gameObject;
        rewards.item_prefab = item_prefab;
        rewards.carCustomization = cars;
        // Flow comes before extras, so the Main Camera and its view image are the last objects
        // added.
        BuildSceneAFlow(canvas);
        BuildSceneAExtras(canvas);
    }

    /// <summary>
    /// Shared by the menu and shop popups: a label holding its message, created inactive.
    /// </summary>
    static GameObject Popup(string name, Transform parent, string text)
    {
        GameObject popup = Label(name, parent, text).gameObject;
        popup.SetActive(false);
        return popup;
    }
}
