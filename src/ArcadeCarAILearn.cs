/*
 * Connects an ArcadeCarAIAgent to this car control, so the learned agent drives while this
 * component handles activation and trigger forwarding. On enable it finds the agent, picks a
 * random direction, reads bot settings and turns off the agent's selfCheck, so the agent neither
 * runs its timer nor handles triggers itself. Each frame on the server it gives the agent the
 * current car and, after the car was missing, resets the agent's scene once.
 */
using UnityEngine;
using Mirror;

public class ArcadeCarAILearn : ArcadeCarControl
{
    [Header("AI setup")] 
    public ArcadeCarAIAgent agent;

    public bool reverse;
    public bool reset;

    public float fill_min = 15.0f;
    public float fill_max = 30.0f;

    public float select_boost_delay = 30.0f;
    public float select_boost_period = 30.0f;

    public int targets_amount_min = 1;
    public int targets_amount_max = 5;

    public string select_boost_override = "SelectBoost";

    private void OnEnable()
    {
        agent = GetComponent<ArcadeCarAIAgent>();
        // The integer range is 0–99, so 51–99 gives reverse a 49% chance.
        reverse = Random.Range(0, 100) > 50;

        if (!Jaltevel.GameMaster.loaded)
        {
            Jaltevel.GameMaster.load_settings();

        }
        if (Jaltevel.GameMaster.loaded)
        {
            try
            {
                fill_min = (float)Jaltevel.GameMaster.settings["bots"]["fill_min"];
                fill_max = (float)Jaltevel.GameMaster.settings["bots"]["fill_max"];
                select_boost_delay = (float)Jaltevel.GameMaster.settings["bots"]["select_boost_delay"];
                select_boost_period = (float)Jaltevel.GameMaster.settings["bots"]["select_boost_period"];
                targets_amount_min = (int) Jaltevel.GameMaster.settings["bots"]["targets_amount_min"];
                targets_amount_max = (int) Jaltevel.GameMaster.settings["bots"]["targets_amount_max"];
                select_boost_override = (string) Jaltevel.GameMaster.settings["bots"]["select_boost_override"];
            }
            catch
            {
                Debug.LogError("Failed to load settings");
            }
        }
        agent.reverse = reverse;
        agent.selfCheck = false;
    }
    /// <summary>
    /// Fills fuel just past the maximum and reschedules itself after a random delay between
    /// fill_min and fill_max.
    /// </summary>
    private void FillFuel()
    {
        fuel = fuelMax + 1.0f;
        Invoke("FillFuel", Random.Range(fill_min, fill_max));
    }

    private void Update()
    {
        // While the car is missing, the agent is disabled and a reset is queued; in race mode the
        // direction is forced forward.
        if (ac == null)
        {
            agent.enabled = false;
            reset = true;

            if (randomRaceTrack.raceType == RandomRaceTrackV2.RaceType.race)
            {
                reverse = false;
            }

            return;
        }

        // On clients nothing more happens, so the agent drives only on the server.
        if (!isServer)
        {
            return;
        }

        agent.ac = ac;     
        agent.enabled = true;

        agent.reverse = reverse;

        // The queued reset runs once, when the car is back.
        if (reset)
        {
            agent.ResetScene();
            reset = false;
        }
    }

    public override void OnFail()
    {
        base.OnFail();
    }

    public override void OnKill(ArcadeCarControl victim)
    {
        base.OnKill(victim);
    }

    public override void OnOtherStay(GameObject other)
    {
        base.OnOtherStay(other);
        // Trigger contacts go to the agent here, because its own OnTriggerStay does nothing with
        // selfCheck off.
        agent.OnStay(other);
    }

    public override void OnOther(GameObject other)
    {
        base.OnOther(other);
    }
}
