/*
 * Rule-based bot that steers an ArcadeCar toward a tagged object, either a player or a boost
 * pickup. On enable it reads bot settings from Jaltevel.GameMaster, schedules the method named by
 * select_boost_override to run repeatedly and starts a self-rescheduling fuel refill. Update picks
 * a player target when none is set or when the target is the bot's own car, then drives at it,
 * boosting when far. OnFail switches to a random boost, and touching a boost switches back to a
 * player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;


public class ArcadeCarAIControl : ArcadeCarControl
{
    [Header("AI setup")] 
    public GameObject target;

    public float timer = 30.0f;

    public string targetTag = "Player";

    public string boostTag = "Boost";

    public bool debug = false;

    public float fill_min = 15.0f;
    public float fill_max = 30.0f;

    public float select_boost_delay = 30.0f;
    public float select_boost_period = 30.0f;

    public int targets_amount_min = 1;
    public int targets_amount_max = 5;

    public string select_boost_override = "SelectBoost";

    /// <summary>
    /// Car position from the previous Update, used to detect climbing.
    /// </summary>
    private Vector3 last_pos;

    private void OnEnable()
    {
        if (!Jaltevel.GameMaster.loaded)
        {
            Jaltevel.GameMaster.load_settings();

        }
        if (Jaltevel.GameMaster.loaded)
        {

            // A missing key or failed cast jumps to catch, so fields read before the failure keep
            // the new values and the rest keep their defaults.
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
        // Invoked by name, so select_boost_override must name a method on this component; the
        // default is SelectBoost.
        InvokeRepeating(select_boost_override, select_boost_delay, select_boost_period);
        Invoke("FillFuel", Random.Range(fill_min, fill_max));
    }

    private void FillFuel()
    {
        // Fills fuel just past the maximum, then reschedules itself after a new random delay,
        // 15–30 s by default.
        fuel = fuelMax + 1.0f;
        Invoke("FillFuel", Random.Range(fill_min, fill_max));
    }

    /// <summary>
    /// Orders by absolute sideways offset from the car, so objects closest to the car's
    /// forward/back line come first.
    /// </summary>
    private class sort_dir : IComparer<GameObject>
    {
        public Transform origin { get; set; }
        int IComparer<GameObject>.Compare(GameObject _objA, GameObject _objB)
        {
            float value_dir_a = Vector3.Dot((_objA.transform.position - origin.position), origin.right);

            if (value_dir_a < 0)
            {
                value_dir_a *= -1.0f;
            }

            float dirA = value_dir_a;

            value_dir_a = Vector3.Dot((_objB.transform.position - origin.position), origin.right);

            if (value_dir_a < 0)
            {
                value_dir_a *= -1.0f;
            }

            float dirB = value_dir_a;

            return dirA.CompareTo(dirB);
        }
    }

    private class sort_dist : IComparer<GameObject>
    {
        public Transform origin { get; set; }
        int IComparer<GameObject>.Compare(GameObject _objA, GameObject _objB)
        {
            float distA = Vector3.Distance(origin.position, _objA.transform.position);
            float distB = Vector3.Distance(origin.position, _objB.transform.position);
            return distA.CompareTo(distB);
        }
    }

    private void SelectTarget()
    {
        List<GameObject> pl = new List<GameObject>(GameObject.FindGameObjectsWithTag(targetTag));

        sort_dir sortDir = new sort_dir();
        sort_dist sortDist = new sort_dist();

        sortDir.origin = ac.transform;
        sortDist.origin = ac.transform;

        GameObject old_target = target;

        pl.Sort(sortDir);

        // A single candidate is taken directly.
        if (pl.Count < 2)
        {
            target = pl[0];
            // A target more than 1 unit above or below the car is rejected, and the previous
            // target is kept.
            if (target.transform.position.y > ac.transform.position.y + 1.0f || target.transform.position.y < ac.transform.position.y - 1.0f)
            {
                target = old_target;
            }
            return;
        }

        // Skips the targets_amount_min best-aligned candidates, then takes up to
        // targets_amount_max. With 4 players, min 1 and max 5: min stays 1, and 1+5 > 4 cuts max
        // to 3, giving indices 1–3.
        int targets_amount_min_tmp = Mathf.Min(targets_amount_min, pl.Count - 1);
        int targets_amount_max_tmp = targets_amount_max;

        if(targets_amount_min_tmp + targets_amount_max_tmp > pl.Count)
        {
            targets_amount_max_tmp = pl.Count - targets_amount_min_tmp;
        }

        pl = pl.GetRange(targets_amount_min_tmp, targets_amount_max_tmp);

        // Ascending distance then reversed, so the farthest of the chosen window wins.
        pl.Sort(sortDist);
        pl.Reverse();

        target = pl[0];
        if (target.transform.position.y > ac.transform.position.y + 1.0f || target.transform.position.y < ac.transform.position.y - 1.0f)
        {
            target = old_target;
        }
    }

    private void SelectBoost()
    {
        List<GameObject> pl = new List<GameObject>(GameObject.FindGameObjectsWithTag(boostTag));
        // Picks a boost at random among every object with the boost tag.
        target = pl[Random.Range(0, pl.Count)];
    }


    private void Update()
    {
        if (ac == null)
        {
            return;
        }
        
        // The search by tag can return the bot's own car, so that case also forces a new pick.
        if (target == null || target == ac.gameObject)
        {
            SelectTarget();
            return;
        }

        if (debug)
        {
            Debug.DrawLine(ac.transform.position, target.transform.position, Color.red);
        }

        // Distance is measured from this component's transform, while the direction uses the
        // car's.
        float targetDstc = Vector3.Distance(transform.position, target.transform.position); 
        Vector3 targetDir = target.transform.position - ac.transform.position;

        float relativeDir = Vector3.Dot(targetDir, ac.transform.forward);
        float relativeDir2 = Vector3.Dot(targetDir, ac.transform.right);

        // Within 10 units, speed and steer keep their previous values.
        if (targetDstc > 10.0f)
        {
            float bias = 1.0f;

            // If the car rose since the last frame, throttle is cut to a quarter.
            if (last_pos.y < ac.transform.position.y)
            {
                bias = 0.25f;
            }

            ac.speed = relativeDir * bias;

            if (relativeDir < 0.0f)
            {
                ac.steer = -1.0f;
            }
            else
            {
                ac.steer = relativeDir2;
            }
        }

        // Beyond 50 units the bot boosts and sets mode 1; otherwise mode 2.
        if (targetDstc > 50.0f)
        {
            ac.boost = true;  
            mode = 1;  
        }
        else
        {
            ac.boost = false;
            mode = 2;
        }

        last_pos = ac.transform.position;
    }

    public override void OnFail()
    {
        SelectBoost();
    }

    /// <summary>
    /// Reaching a boost returns the bot to chasing players.
    /// </summary>
    public override void OnOther(GameObject other)
    {
        if (other.tag == boostTag)
        {
            SelectTarget();
        }
    }
}
