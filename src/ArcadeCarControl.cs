/*
 * Holds the lasting state of one driver, human or bot, and runs its car's life on the server.
 * FixedUpdate spawns a car from the GameSetup prefabs whenever none is held, at force_spawn or a
 * random track segment. SpawnCar hooks the car's CarDamager events to the handlers, and OnDeath
 * destroys the car and starts the countdown that leads back to SpawnCar. While a car exists, each
 * server step measures obstacle distances and sets boost and fuel from the mode. Ranking is read
 * from the GameFlowManager's player list on every instance.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;

/// <summary>
/// Base of the human and bot controllers: the car it drives, its score, lives, fuel and mode, and
/// the handlers its CarDamager events reach.
/// </summary>
public class ArcadeCarControl : NetworkBehaviour
{
    [Header("Car")]
    public ArcadeCar ac;
    [SyncVar]
    public int prefab_id;
    public GameObject force_spawn;
    public CarDamager carDamager;
    public CarCustomization carCustomization;
    public GameSetup gameSetup;
    /// <summary>
    /// Seconds between a death and the next spawn.
    /// </summary>
    public float respawn_delay = 3f;

    [Header("Player")]
    [SyncVar]
    public bool human;
    [SyncVar]
    public string gameName = "";
    public PlayerData playerData;

    [Header("Score")]
    [SyncVar]
    public int points;
    [SyncVar]
    public int kills;
    [SyncVar]
    public int deaths;
    [SyncVar]
    public int ranking;
    /// <summary>
    /// Reset to livesMax on each spawn and set to 0 on death.
    /// </summary>
    [SyncVar]
    public int lives = 1;
    public int livesMax = 1;
    public int kill_points = 10;

    [Header("Fuel and modes")]
    [SyncVar]
    public float fuel = 10f;
    public float fuelMax = 10f;
    public float fuel_regen_modif = 2f;
    public float max_boost = 150f;
    /// <summary>
    /// 1 and 3 enable boost, 3 is the pickup burn, and EndBurn returns to 0.
    /// </summary>
    [SyncVar]
    public int mode;
    public bool burn;

    [Header("Track")]
    public GameFlowManager gameFlowManager;
    public RandomRaceTrackV2 randomRaceTrack;
    public string segmentTag = "Segment";
    /// <summary>
    /// Distances forward, right, back and left, capped at 100 when nothing is hit.
    /// </summary>
    public float[] detection = { 100f, 100f, 100f, 100f };

    /// <summary>
    /// Starts at 0, so a server instance spawns its first car on the first FixedUpdate. It stays at
    /// or below 0 after counting down.
    /// </summary>
    float respawn_timer;

    /// <summary>
    /// These properties read and write their field directly.
    /// </summary>
    public bool Networkhuman
    {
        get { return human; }
        set { human = value; }
    }

    public string NetworkgameName
    {
        get { return gameName; }
        set { gameName = value; }
    }

    public int Networkpoints
    {
        get { return points; }
        set { points = value; }
    }

    public float Networkfuel
    {
        get { return fuel; }
        set { fuel = value; }
    }

    public int Networkmode
    {
        get { return mode; }
        set { mode = value; }
    }

    public int Networkprefab_id
    {
        get { return prefab_id; }
        set { prefab_id = value; }
    }

    public int Networklives
    {
        get { return lives; }
        set { lives = value; }
    }

    [Command]
    public void CmdSetPoints(int points, int kills, int deaths, int lives, int ranking)
    {
        this.points = points;
        this.kills = kills;
        this.deaths = deaths;
        this.lives = lives;
        this.ranking = ranking;
    }

    [Command]
    public void CmdDeSetAc()
    {
        // Clearing ac makes the next server FixedUpdate take the respawn branch; with the timer
        // already at or below 0, a new car spawns at once.
        if (ac != null)
        {
            Destroy(ac.gameObject);
            ac = null;
        }
    }

    [Command]
    public void CmdSetName(string name)
    {
        gameName = name;
    }

    [Command]
    public void CmdForceMode(int mode)
    {
        this.mode = mode;
    }

    public virtual void OnFail()
    {
    }

    public virtual void OnKill(ArcadeCarControl victim)
    {
        // Only the server counts kills, and neither a missing victim nor the driver itself scores.
        // A kill adds one to kills and kill_points (10) to points.
        if (!isServer || victim == null || victim == this)
        {
            return;
        }
        kills++;
        Networkpoints = points + kill_points;
    }

    public virtual void OnDeath(ArcadeCarControl killer)
    {
        // The ac check stops a second death report from counting twice for the same car.
        if (!isServer || ac == null)
        {
            return;
        }
        deaths++;
        // Lives drop straight to 0 rather than by one.
        Networklives = 0;
        if (playerData != null)
        {
            playerData.total_deaths++;
        }
        // After Destroy takes effect, ac compares equal to null, so FixedUpdate counts
        // respawn_delay down and then calls SpawnCar.
        Destroy(ac.gameObject);
        respawn_timer = respawn_delay;
    }

    public virtual void OnOther(GameObject other)
    {
        // Segment entries are counted on any instance that has playerData, not only the server.
        if (other.tag == segmentTag && playerData != null)
        {
            playerData.total_segments++;
        }
        PickUp pickUp = other.GetComponent<PickUp>();
        // While a burn is running, further pickups are ignored, so fuel and timers never stack.
        // The pickup adds its fuel, switches to mode 3, and EndBurn runs pickUp.timer seconds
        // later.
        if (isServer && pickUp != null && !burn)
        {
            Networkfuel = fuel + pickUp.fuel;
            burn = true;
            Networkmode = 3;
            ShowBurn(mode);
            Invoke("EndBurn", pickUp.timer);
        }
    }

    public virtual void OnOtherStay(GameObject other)
    {
    }

    public virtual void ExtraRewards(int amount = 10)
    {
    }

    public virtual void ShowBurn(int mode)
    {
    }

    void EndBurn()
    {
        // Ends the burn by returning to mode 0 and lets subclasses update the burn visuals.
        burn = false;
        Networkmode = 0;
        ShowBurn(mode);
    }

    void Awake()
    {
        // References not set in the scene are looked up once, when the object wakes.
        if (gameFlowManager == null)
        {
            gameFlowManager = FindObjectOfType<GameFlowManager>();
        }
        if (randomRaceTrack == null)
        {
            randomRaceTrack = FindObjectOfType<RandomRaceTrackV2>();
        }
    }

    void FixedUpdate()
    {
        if (gameFlowManager != null && gameFlowManager.players != null)
        {
            // A controller not in the list gets IndexOf -1, so its ranking becomes 0.
            ranking = gameFlowManager.players.IndexOf(this) + 1;
        }

        if (!isServer)
        {
            return;
        }

        // Unity's null check is also true for a destroyed car, so a car removed by OnDeath or
        // CmdDeSetAc both lead here.
        if (ac == null)
        {
            respawn_timer -= Time.deltaTime;
            if (respawn_timer <= 0)
            {
                SpawnCar();
            }
            return;
        }

        Detect();

        // Boost runs in modes 1 and 3 while there is fuel; the tank refills while neither boosting
        // nor jumping, and mode 3 burns no fuel.
        ac.boost = (mode == 1 || mode == 3) && fuel > 0.1f;
        if (ac.boost && mode != 3)
        {
            Networkfuel = fuel - Time.deltaTime;
        }
        else if (!ac.boost && !ac.jump && fuel < fuelMax)
        {
            Networkfuel = Mathf.Min(fuelMax, fuel + Time.deltaTime / fuel_regen_modif);
        }
    }

    // Distances from the car to the nearest other car or solid obstacle ahead, to the right, behind
    // and to the left; the road and the car itself are not obstacles.
    void Detect()
    {
        // Rays start half a unit above the car's origin along its up axis.
        Vector3 from = ac.transform.position + ac.transform.up * 0.5f;
        Vector3[] ways = { ac.transform.forward, ac.transform.right, -ac.transform.forward, -ac.transform.right };
        for (int i = 0; i < ways.Length; i++)
        {
            // Each direction is reset to 100 before scanning, so a blocker that has left is
            // forgotten.
            detection[i] = 100f;
            foreach (RaycastHit hit in Physics.RaycastAll(from, ways[i], 100f))
            {
                // RaycastAll returns hits in no set order, so the smallest distance is kept. Hits
                // on the car's own children or on the generated track are skipped.
                if (hit.distance < detection[i] && !hit.transform.IsChildOf(ac.transform) && (randomRaceTrack == null || !hit.transform.IsChildOf(randomRaceTrack.transform)))
                {
                    detection[i] = hit.distance;
                }
            }
        }
    }

    void SpawnCar()
    {
        List<RandomRaceTrackV2.MapSegment> path = randomRaceTrack != null ? randomRaceTrack.path : null;
        // With no force_spawn and an empty or missing path there is nowhere to spawn. The timer
        // stays at or below 0, so it retries on every server step.
        if (force_spawn == null && (path == null || path.Count == 0))
        {
            return;
        }
        GameObject at = force_spawn != null ? force_spawn : path[Random.Range(0, path.Count)].gameObject;

        // prefab_id indexes free cars first, then premium cars, and must be below their combined
        // count.
        List<GameObject> cars = new List<GameObject>(gameSetup.free_cars);
        cars.AddRange(gameSetup.premium_cars);
        GameObject car = Instantiate(cars[prefab_id]);
        car.transform.position = at.transform.position;
        if (path != null && path.Count > 1)
        {
            // Adding path.Count keeps (i - 1) % Count from going negative. For a 5-segment path
            // with the car at index 0, i is 5, the next segment is 1 and the previous one is 4. A
            // force_spawn outside the path gives FindIndex -1, so i is Count - 1.
            int i = path.FindIndex(s => s.gameObject == at) + path.Count;
            Vector3 ahead = path[(i + 1) % path.Count].gameObject.transform.position - at.transform.position + (path[(i - 1) % path.Count].gameObject.transform.position - at.transform.position) * 0.5f;
            // The heading is flattened to the ground plane. A zero vector is skipped because
            // LookRotation has no direction to use.
            ahead.y = 0;
            if (ahead != Vector3.zero)
            {
                car.transform.rotation = Quaternion.LookRotation(ahead);
            }
        }

        ac = car.GetComponent<ArcadeCar>();
        carCustomization = car.GetComponent<CarCustomization>();
        // Bots get a random car look; humans keep their own.
        carCustomization.random_car = !human;
        carDamager = car.GetComponent<CarDamager>();
        carDamager.owner = this;
        // Each spawned car is a new instance, so these listeners are added once per car.
        carDamager.OnDeath.AddListener(OnDeath);
        carDamager.OnKill.AddListener(OnKill);
        carDamager.OnOther.AddListener(OnOther);
        carDamager.OnOtherStay.AddListener(OnOtherStay);
        carDamager.OnFail.AddListener(OnFail);
        Networklives = livesMax;
        // Lives are refilled before the car is spawned on the network.
        NetworkServer.Spawn(car);
    }

    void OnDestroy()
    {
        // A controller that goes away also removes its car.
        if (ac != null)
        {
            Destroy(ac.gameObject);
        }
    }
}
