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
    [SyncVar]
    public int lives = 1;
    public int livesMax = 1;

    [Header("Fuel and modes")]
    [SyncVar]
    public float fuel = 10f;
    public float fuelMax = 10f;
    public float fuel_regen_modif = 2f;
    public float max_boost = 150f;
    [SyncVar]
    public int mode;
    public bool burn;

    [Header("Track")]
    public GameFlowManager gameFlowManager;
    public RandomRaceTrackV2 randomRaceTrack;
    public string segmentTag = "Segment";
    public float[] detection = { 100f, 100f, 100f, 100f };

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
    }

    public virtual void OnDeath(ArcadeCarControl killer)
    {
    }

    public virtual void OnOther(GameObject other)
    {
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
}
