// The race scene, Race: network start, match flow, track generator with its road tiles, HUD, skill
// check, camera rig, the player and bot prefabs (the bot's controller chosen by the start), the car
// prefabs listed in a GameSetup, and Boost pickups.
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Defaults to the race AI; Program swaps it for the type named on the command line before the
    /// Race scene is built.
    /// </summary>
    public static System.Type bot_controller = typeof(ArcadeCarAIRace);

    /// <summary>
    /// Builds the race scene: canvas and HUD, skill check, camera rig, track generator, car
    /// prefabs, player and bot prefabs, flow, network and pickups, then the extra objects.
    /// </summary>
    static void BuildRace()
    {
        Node("EventSystem").AddComponent<EventSystem>();
        Transform canvas = Ui<Canvas>("Canvas", null).transform;

        UI_Manager uim = Node("UI_Manager").AddComponent<UI_Manager>();
        uim.hud = canvas.gameObject;
        uim.server_name = Label("server_name", canvas);
        uim.timer = Label("timer", canvas);
        uim.warmup_exta = Node("warmup_exta", canvas);
        uim.warmup_text = Label("warmup_text", uim.warmup_exta.transform);
        uim.StatsTable = Node("StatsTable", canvas, false);
        uim.scoreDetail = Label("scoreDetail", uim.StatsTable.transform);
        uim.kills = Label("kills", canvas);
        uim.deaths = Label("deaths", canvas);
        uim.points = Label("points", canvas);
        uim.speed = Label("speed", canvas);
        // The rank label is stored in the score field.
        uim.score = Label("rank", canvas);
        uim.progress = Ui<Slider>("fuel", canvas);
        uim.health = Ui<Slider>("health", canvas);
        uim.mode_message = Label("mode_message", canvas);
        uim.mode_message.gameObject.SetActive(false);
        // Four mode icons sit directly under the canvas.
        uim.modes = Parts("mode icon", 4, canvas);
        uim.PauseMenu = Node("PauseMenu", canvas, false);
        uim.PauseClose = Ui<Button>("PauseClose", uim.PauseMenu.transform);
        uim.PauseClose.onClick.AddListener(() => uim.PauseMenu.SetActive(false));

        SkillCheck skillCheck = Node("SkillCheck").AddComponent<SkillCheck>();
        skillCheck.panel = Node("skillcheck_panel", canvas, false);
        skillCheck.needle = Ui<Slider>("skillcheck_needle", skillCheck.panel.transform);
        skillCheck.zone = Ui<Slider>("skillcheck_zone", skillCheck.panel.transform);

        GameObject rig = Node("CameraCar");
        CameraCar cameraCar = rig.AddComponent<CameraCar>();
        cameraCar.photoMode = rig.AddComponent<PhotoMode>();
        cameraCar.photoMode.hud = canvas.gameObject;
        GameObject cameraObject = Node("Camera", rig.transform);
        // Tagging this child camera lets Camera.main find it in BuildRaceExtras.
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>();

        RandomRaceTrackV2 track = Node("RandomRaceTrack").AddComponent<RandomRaceTrackV2>();
        track.parts = new List<RoadPart>();
        track.road = new List<GameObject>();
        // Each road kind gets an A and a B tile prefab. parts keeps both, road keeps only the A
        // tile, in the order of the Roads enum.
        foreach (string kind in System.Enum.GetNames(typeof(RandomRaceTrackV2.Roads)))
        {
            RoadPart part = new RoadPart { data = new List<GameObject> { Tile(kind + " A"), Tile(kind + " B") } };
            track.parts.Add(part);
            track.road.Add(part.data[0]);
        }
        track.piece = new List<GameObject> { Engine.Prefab(Node("piece")), Engine.Prefab(Node("base")) };
        track.music = new List<GameObject>();
        // The three music tracks are built inactive and looping.
        foreach (string music in new[] { "music race", "music mayhem", "music parkour" })
        {
            GameObject source = Node(music, null, false);
            source.AddComponent<AudioSource>().loop = true;
            track.music.Add(source);
        }
        track.material = new Material();
        track.scale = 10;
        track.min_distance = 1;
        track.width = 16;
        track.depth = 16;

        GameSetup gameSetup = ScriptableObject.CreateInstance<GameSetup>();
        gameSetup.free_cars = new List<GameObject>();
        gameSetup.premium_cars = new List<GameObject>();
        // All 18 car prefabs go into free_cars and none into premium_cars. SpawnCar joins the two
        // lists, so prefab_id must be between 0 and 17.
        for (int i = 0; i < car_count; i++)
        {
            gameSetup.free_cars.Add(CarPrefab(i));
        }

        GameObject player = Node("Player");
        ArcadeCarHumanControl human = player.AddComponent<ArcadeCarHumanControl>();
        human.fx_direction = Node("fx_direction", player.transform, false);
        human.gameSetup = gameSetup;
        GameObject bot = Node("Bot");
        // The learning bot gets an ArcadeCarAIAgent added before its controller.
        if (bot_controller == typeof(ArcadeCarAILearn))
        {
            bot.AddComponent<ArcadeCarAIAgent>();
        }
        ((ArcadeCarControl)bot.AddComponent(bot_controller)).gameSetup = gameSetup;

        GameFlowManager flow = Node("GameFlowManager").AddComponent<GameFlowManager>();
        flow.uim = uim;
        flow.bot_prefab = Engine.Prefab(bot);
        flow.Canvas = new List<GameObject> { canvas.gameObject };
        flow.countdown_audio = new List<AudioSource>();
        foreach (string count in new[] { "3", "2", "1", "GO" })
        {
            AudioSource source = Node("countdown " + count, flow.transform).AddComponent<AudioSource>();
            // Each countdown clip is 35280 mono samples at 44100 Hz, so 0.8 seconds long.
            source.clip = AudioClip.Create(count, 35280, 1, 44100, false);
            flow.countdown_audio.Add(source);
        }

        GameObject network = Node("NetworkManager");
        // The player prefab reaches the game only through NetworkManager.playerPrefab, while bots
        // come from the flow manager's bot_prefab.
        network.AddComponent<NetworkManager>().playerPrefab = Engine.Prefab(player);
        network.AddComponent<TelepathyTransport>();
        network.AddComponent<NetworkStarter>();

        // Three boost triggers at fixed points. A car gets 5 fuel on entry, and the burn mode
        // lasts 5 seconds.
        foreach (Vector3 place in new[] { new Vector3(40, 10, 40), new Vector3(100, 30, 100), new Vector3(60, 50, 120) })
        {
            GameObject boost = Node("Boost");
            boost.tag = "Boost";
            boost.transform.position = place;
            boost.AddComponent<BoxCollider>().isTrigger = true;
            PickUp pickUp = boost.AddComponent<PickUp>();
            pickUp.fuel = 5;
            pickUp.timer = 5;
        }
        BuildRaceExtras();
    }

    /// <summary>
    /// Builds one tagged road tile as a prefab: a trigger box over the whole cell plus a solid road
    /// surface.
    /// </summary>
    static GameObject Tile(string name)
    {
        GameObject tile = Node(name);
        tile.tag = "Segment";
        // The segment is the tile's whole cell, from its level up to the next one.
        BoxCollider area = tile.AddComponent<BoxCollider>();
        area.isTrigger = true;
        // Center 2.5 with height 5 makes the trigger span y from 0 to 5, the tile's level to the
        // next.
        area.center = new Vector3(0, 2.5f, 0);
        area.size = new Vector3(10, 5, 10);
        tile.AddComponent<Segment>();
        // The road: a flat slab 10 wide whose top is the tile's level, or a ramp rising 5 along the
        // tile's forward axis to the next level.
        bool ramp = name.StartsWith("ramp");
        Transform road = Node("road", tile.transform).transform;
        // A ramp rises 5 over 10 along z: it tilts by atan(5/10) ≈ 26.565 degrees and is lifted to
        // 2.5, the midpoint of the rise. A negative x angle raises the forward end.
        road.localPosition = new Vector3(0, ramp ? 2.5f : 0, 0);
        road.localRotation = Quaternion.Euler(ramp ? -26.565f : 0, 0, 0);
        BoxCollider surface = road.gameObject.AddComponent<BoxCollider>();
        surface.center = new Vector3(0, -0.25f, 0);
        // The surface box is 0.5 thick and centered 0.25 down, so its top face is the road line. A
        // ramp's length is √(10² + 5²) ≈ 11.18, covering the slope.
        surface.size = new Vector3(10, 0.5f, ramp ? 11.18f : 10);
        return Engine.Prefab(tile);
    }

    static GameObject CarPrefab(int car_id)
    {
        // With no parent, the model is the root of the car prefab.
        CarCustomization model = CarModel(car_id, null);
        GameObject car = model.gameObject;
        car.tag = "Player";
        car.AddComponent<Rigidbody>();
        BoxCollider body = car.AddComponent<BoxCollider>();
        // The body box is 2 by 1 by 4 centered at 0.75, so it spans y from 0.25 to 1.25. The
        // trigger around it is 0.25 to 0.5 larger on each side.
        body.center = new Vector3(0, 0.75f, 0);
        body.size = new Vector3(2, 1, 4);
        BoxCollider reach = car.AddComponent<BoxCollider>();
        reach.isTrigger = true;
        reach.center = body.center;
        reach.size = new Vector3(2.5f, 1.4f, 4.5f);
        ArcadeCar arcadeCar = car.AddComponent<ArcadeCar>();
        // i takes 0 and 2, giving two axles: anchors 0 and 1, then 2 and 3, each with a wheel
        // visual on the left and right.
        for (int i = 0; i < 4; i += 2)
        {
            arcadeCar.axles.Add(new ArcadeCar.Axle { wheelVisualLeft = Node("wheel", model.wheel_base[i].transform), wheelVisualRight = Node("wheel", model.wheel_base[i + 1].transform) });
        }
        CarDamager damager = car.AddComponent<CarDamager>();
        // Each event is created here because SpawnCar adds listeners to all of them; an unset
        // event would be null there.
        damager.OnDeath = new ArcadeCarControlEvent();
        damager.OnKill = new ArcadeCarControlEvent();
        damager.OnOther = new GameObjectEvent();
        damager.OnOtherStay = new GameObjectEvent();
        damager.OnWallColl = new CollisionEvent();
        damager.OnFail = new UnityEngine.Events.UnityEvent();
        damager.visualize = Parts("mode visual", 4, car.transform);
        // The human marker and the crown start inactive.
        damager.human = Node("human", car.transform, false);
        damager.first = Node("crown", car.transform, false);
        damager.trails = new List<GameObject>();
        NamePlate plate = car.AddComponent<NamePlate>();
        plate.canvas = Ui<Canvas>("name plate", car.transform);
        plate.gameName = Label("plate_name", plate.canvas.transform);
        plate.ranking = Label("plate_rank", plate.canvas.transform);
        return Engine.Prefab(car);
    }
}
