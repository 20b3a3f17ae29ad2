/*
 * Drives a server-side bot car along the generated track's segment path, or toward a nearby car,
 * by writing throttle, steering, handbrake, jump and a mode value into the car controller each
 * frame. The segment trigger callbacks advance track_intex and set target and secondary_target to
 * the next two path segments in the current direction, and Update blends the directions to both
 * into a steering aim and a throttle value. A repeating SelectTarget call, started in OnEnable,
 * picks the nearest entry of the game flow manager's target list other than its own car as
 * player_target, which Update may steer at in mayhem races. Update also handles getting stuck,
 * low-speed obstacle readings, fuel, and a countdown that kills the bot when it reaches no path
 * segment in time. Update and the trigger callbacks return early off the server.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArcadeCarAIRace : ArcadeCarControl {
    [Header("AI setup")]
    public GameObject target = null;
    public GameObject secondary_target = null;
    public bool debug = false;
    public float laps;
    public float timer = 30f;
    public string targetTag = "Player";
    public string boostTag = "Boost";
    public float fill_min = 15f;
    public float fill_max = 30f;
    public float select_boost_delay = 30f;
    public float select_boost_period = 30f;
    public int targets_amount_min = 1;
    public int targets_amount_max = 5;
    public string select_boost_override = "SelectBoost";
    /// <summary>
    /// Seconds of forced full throttle still left; it starts at 1, so a newly enabled bot drives
    /// straight ahead for about a second before steering.
    /// </summary>
    private float overwriteSpeed = 1;
    /// <summary>
    /// Seconds the bot may go without reaching a path segment before Update kills it; segment
    /// triggers reset it to 15 and a kill sets it to 30.
    /// </summary>
    private float kill_timer = 15;
    /// <summary>
    /// The car's position at the end of the previous Update, compared cell by cell to detect being
    /// stuck.
    /// </summary>
    private Vector3 last_pos;
    private GameObject lastSegment;
    /// <summary>
    /// Path index of the current target segment.
    /// </summary>
    public int track_intex = 0;
    /// <summary>
    /// Per-frame values from Update, public so they show in the inspector.
    /// </summary>
    [Header("DEBUG")]
    public float distance;
    public float steer;
    public float steer_test;
    public float distance2;

    private void OnEnable() {
        // The int overload of Random.Range excludes 100, so 51 to 99 out of 0 to 99 pass: about a
        // 49% chance of travelling the path in reverse. Race mode clears it on the first segment
        // the bot triggers.
        reverse = Random.Range(0, 100) > 50;
        if (!Jaltevel.GameMaster.loaded) {
            Jaltevel.GameMaster.load_settings();
        }
        if (Jaltevel.GameMaster.loaded) {
            // Keys are read in turn; if one fails, the fields already read keep their new values
            // and the rest keep their defaults.
            try {
                fill_min = Jaltevel.GameMaster.settings["bots"]["fill_min"];
                fill_max = Jaltevel.GameMaster.settings["bots"]["fill_max"];
                select_boost_delay = Jaltevel.GameMaster.settings["bots"]["select_boost_delay"];
                select_boost_period = Jaltevel.GameMaster.settings["bots"]["select_boost_period"];
                targets_amount_min = Jaltevel.GameMaster.settings["bots"]["targets_amount_min"];
                targets_amount_max = Jaltevel.GameMaster.settings["bots"]["targets_amount_max"];
                select_boost_override = Jaltevel.GameMaster.settings["bots"]["select_boost_override"];
            } catch {
                Debug.LogError("Failed to load settings");
            }
        }
        // Starts the nearest-car search after a random 5 to 20 s delay, then repeats it once a
        // second.
        InvokeRepeating("SelectTarget", Random.Range(5f, 20), 1f);
    }
    private void FillFuel() {
        // Sets fuel one above fuelMax; Update clamps it back to fuelMax on its next run, so the
        // tank ends full. It then reschedules itself after a random fill_min to fill_max seconds.
        fuel = fuelMax + 1;
        Invoke("FillFuel", Random.Range(fill_min, fill_max));
    }
    /// <summary>
    /// Custom target selection by distance.
    /// you could use your own targeting system like racing points or other.
    /// </summary>
    private void SelectTarget() {
        if (!isServer) { return; }
        if (ac == null) {
            overwriteSpeed = 1;
            kill_timer = 15;
            return;
        }
        if (overwrite) { return; }
        // Sort works on the manager's own list, so that list is reordered in place.
        List<GameObject> targets = gameFlowManager.targets;
        if (targets == null) { return; }
        sort_dist sortDist = new sort_dist();
        sortDist.origin = ac.transform;
        targets.Sort(sortDist);

        // With fewer than two entries no other car can be picked. The nearest entry is normally
        // the bot's own car at distance 0, in which case the second is taken; null entries sort
        // last.
        if (targets.Count < 2) { return; }
        if (targets[0] == ac.gameObject) {
            player_target = targets[1];
        } else {
            player_target = targets[0];
        }
    }
    private bool overwrite;
    GameObject target_old;
    GameObject secondary_target_old;
    int segment_old;
    public void ResetOverwrite() {
        overwrite = false;
        target = target_old;
        secondary_target = secondary_target_old;
    }
    RandomRaceTrackV2.MapSegment h_segment;
    /// <summary>
    /// Aims only target at path[track_intex], wrapping an out-of-range index to 0; secondary_target
    /// is left as it is, so Update keeps waiting for a segment trigger while it is null.
    /// </summary>
    private void SelectBoost() {
        if (ac == null) { track_intex = 0; return; }
        if (overwrite) { return; }
        if (track_intex > randomRaceTrack.path.Count - 1) {
            track_intex = 0;
        }
        if (randomRaceTrack != null && randomRaceTrack.path.Count > track_intex) {
            target = randomRaceTrack.path[track_intex].gameObject;
        }
    }
    private bool otherPlayer;
    private GameObject player_target;
    float stucked;
    public bool reverse;

    private void Update() {
        if (ac == null) { overwriteSpeed = 1; return; }
        if (!isServer) { return; }
        // Without a full pair of targets there is nothing to steer at this frame. Race mode
        // re-aims target from track_intex; other modes only refresh player_target and leave target
        // and secondary_target to the segment triggers.
        if (target == null || secondary_target == null || target == ac.gameObject) {
            if(randomRaceTrack.raceType == RandomRaceTrackV2.RaceType.race)
            {
                SelectBoost();
            } else
            {
                SelectTarget();
            }
            return;
        }


        // Undoes FillFuel's overfill.
        if (fuel > fuelMax) {
            fuel = fuelMax;
        }

        Vector3 dirToMovePosition = target.transform.position - ac.transform.position;
        Vector3 secdirToMovePosition = secondary_target.transform.position - ac.transform.position;
        distance2 = Vector3.Distance(target.transform.position, secondary_target.transform.position);
        // Speed scaled by 3.6, the m/s to km/h factor; mult counts whole steps of 50, so 130 gives
        // 2.
        float speed = ac.GetSpeed() * 3.6f;
        int mult = (int)(speed / 50);
        // Segments more than 60 apart force mult to 4, which makes the aim use only the secondary
        // segment.
        if(distance2 > 60)
        {
            mult = 4;
        }
        // Blends the two directions, weighting the near segment by mult. At 120 km/h mult is
        // 2, so the aim is (2 × toTarget + toSecondary) / 3. Zero, or an active overwrite, aims
        // straight at the target; above 2, only the secondary segment counts.
        Vector3 calcsteer = ((dirToMovePosition * mult + secdirToMovePosition) / (mult + 1));
        if(mult ==0 || overwrite) { calcsteer = dirToMovePosition; }
        if(mult > 2) { calcsteer = secdirToMovePosition; }
        if (debug) {
            if (!overwrite) {
                Debug.DrawRay(ac.transform.position, calcsteer, Color.green);

            } else {

                Debug.DrawRay(ac.transform.position, calcsteer, Color.red);
            }
        }
        float stop_distance = Vector3.Distance(ac.transform.position, target.transform.position);
        // The position floored to whole units is the same cell as last frame. After more than 2 s
        // there, jump is set for a single frame and the count restarts; moving to another cell
        // clears it.
        if (Vector3Int.FloorToInt(last_pos) == Vector3Int.FloorToInt(ac.transform.position)) {
            stucked += Time.deltaTime;
            if (stucked > 2) {
                ac.jump = true;
                stucked = 0;
            } else {
                ac.jump = false;
            }
        } else {
            stucked = 0;
            ac.jump = false;
        }
        // If no segment is reached for 15 s the bot loses all lives and OnDeath runs; the next
        // allowance is 30 s.
        kill_timer -= Time.deltaTime;
        if (kill_timer < 0)
        {
            lives = 0;
            OnDeath(this);
            kill_timer = 30f;
        }
        // The dot with forward is positive when the point is ahead and grows the farther ahead it
        // is; the dot with right gives the sideways offset used as steer, positive to the right.
        float Dotspeed = Vector3.Dot(dirToMovePosition, ac.transform.forward);
        float DotspeedSec = Vector3.Dot(secdirToMovePosition, ac.transform.forward);
        steer = Vector3.Dot(calcsteer, ac.transform.right);
        if(player_target != null)
        {

            Vector3 playerPos = player_target.transform.position - ac.transform.position;
            float playerDist = Vector3.Dot(playerPos, ac.transform.forward);
            // The chase applies only when the other car is ahead but nearer along forward than the
            // secondary segment, the bot is above 50 km/h, and both share the same whole-unit
            // height. Only mayhem races then replace throttle and steer with the aim at that car.
            if(playerDist > 0&&playerDist<DotspeedSec && (int)speed > 50 && (int)player_target.transform.position.y == (int)ac.transform.position.y)
            {
                Debug.DrawRay(ac.transform.position, playerPos, Color.red);
                if(randomRaceTrack.raceType == RandomRaceTrackV2.RaceType.mayhem)
                {
                    Dotspeed = playerDist;
                    steer = Vector3.Dot(playerPos, ac.transform.right);
                }
            } else
            {
                Debug.DrawRay(ac.transform.position, playerPos, Color.yellow);
            }
        }
        // Distance to the same weighted blend of the two segment positions; with mult 0 the target
        // term drops out, leaving the secondary segment's position.
        distance = Vector3.Distance((target.transform.position  * mult + secondary_target.transform.position)/(mult+1), ac.transform.position);
        // steer_test is the sideways offset relative to that distance: steer 3 at distance 20
        // gives 0.15 and keeps steering, anything below 0.1 is zeroed as a dead zone, and steer 16
        // at distance 20 gives 0.8, which pulls the handbrake while the target is ahead.
        steer_test = steer / distance;
        if (Mathf.Abs(steer_test) < 0.1f) {
            steer = 0;
        }
        if (Mathf.Abs(steer_test) > 0.75f && Dotspeed > 0) {
            ac.handBrake = true;
        } else {
            ac.handBrake = false;
        }
        // While overwriteSpeed lasts, about a second after spawning or touching a player, throttle
        // is forced full forward, or full reverse after a player contact; ac.steer is not written
        // here.
        if (overwriteSpeed > 0) {
            ac.speed = 1;
            if (otherPlayer) {
                ac.speed = -1;
            }
            overwriteSpeed -= Time.deltaTime;
        } else {
            ac.jump = false;
            otherPlayer = false;
            // Within 10 units of the target, throttle and steer keep their last values. Throttle
            // is the raw forward dot, so it grows with distance ahead and turns negative when the
            // target is behind; steer then goes to full lock, its side taken from the sign of
            // steer_test.
            if (stop_distance > 10) {
                ac.speed = Dotspeed;
                if (Dotspeed < 0) {
                    if (steer_test < 0) {
                        ac.steer = 1;
                    } else {
                        ac.steer = -1;
                    }
                } else {
                    ac.steer = steer;
                }
            }
        }
        // At low speed each reading below 5 overrides throttle or steer. Later checks win:
        // detection[2] can undo the reverse set for detection[0], and detection[3] overrides
        // detection[1]; the steer side depends on whether throttle is then forward.
        if (speed < 50) {
            if (detection[0] < 5) {
                ac.speed = -1;
            }
            if (detection[1] < 5) {
                ac.steer = ac.speed > 0 ? -1 : 1;
            }
            if (detection[3] < 5) {
                ac.steer = ac.speed > 0 ? 1 : -1;
            }
            if (detection[2] < 5) {
                ac.speed = 1;
            }
        }

        // Out of fuel: mode 0, and an eighth of fuelMax is added back.
        if (fuel < 1) {
            mode = 0;
            fuel = fuel + fuelMax / 8;
        } else {
            // In race mode, mode 1 is used until speed comes within 10 of max_boost, then 0; other
            // race types leave mode unchanged. Mode 2 applies only when overwrite is set and the
            // target is within 10 units.
            if (stop_distance > 10 || overwrite==false) {
                if(randomRaceTrack.raceType == RandomRaceTrackV2.RaceType.race)
                {
                    if (speed < max_boost - 10)
                    {
                        mode = 1;
                    }
                    else
                    {
                        mode = 0;
                    }
                }
            } else {
                mode = 2;
            }
        }
        // Stored last so the next frame's stuck check compares against where this frame ended.
        last_pos = ac.transform.position;
    }
    public override void OnFail() {
        // Re-aims target at the segment at the current track_intex.
        SelectBoost();
    }
    public override void OnKill(ArcadeCarControl victim) {
        if (!isServer) { return; }
        base.OnKill(victim);
        overwrite = false;
    }
    public override void OnOtherStay(GameObject other) {
        if (!isServer) { return; }
        base.OnOtherStay(other);
        // Contact with an object whose root has the literal tag "Player", not targetTag, makes
        // Update reverse at full throttle for about a second, and sets jump.
        if (other.transform.root.tag == "Player") {
            overwriteSpeed = 1;
            otherPlayer = true;
            ac.jump = true;
        }
        // Runs only while touching the current target segment. It repeats OnOther's choice of the
        // next segment but ignores lastSegment and overwrite and does not update segment_old or
        // lastSegment.
        if (other.tag == segmentTag &&
                    other == target) {
            kill_timer = 15;
            if (randomRaceTrack.raceType == RandomRaceTrackV2.RaceType.race)
            {
                reverse = false;
            }
            for (int i = 0; i < randomRaceTrack.path.Count; i++)
            {
                if (other.gameObject == randomRaceTrack.path[i].gameObject)
                {
                    // At the crossing segment the next index comes from the segment entered before
                    // it, two steps on: arriving from index 7, forward gives 9 and reverse gives
                    // 5.
                    if (i == randomRaceTrack.cross_id)
                    {
                        if (!reverse)
                        {
                            track_intex = segment_old + 2;
                        }
                        else
                        {
                            track_intex = segment_old - 2;
                        }
                    }
                    else if (!reverse)
                    {
                        track_intex = i + 1;
                    }
                    else
                    {
                        track_intex = i - 1;
                    }

                    // Wraps past either end: Count or more becomes 0, and an index below 0 becomes
                    // the last index.
                    if (track_intex > randomRaceTrack.path.Count - 1)
                    {
                        track_intex = 0;
                    }
                    if (track_intex < 0)
                    {
                        track_intex = randomRaceTrack.path.Count - 1;
                    }
                    target = randomRaceTrack.path[track_intex].gameObject;
                    h_segment = randomRaceTrack.path[track_intex];
                    // secondary_target is the segment after target in the travel direction,
                    // wrapping to the last index in reverse at index 0; at the last index it is
                    // path[0] in either direction.
                    if (track_intex < randomRaceTrack.path.Count - 1)
                    {
                        if (!reverse)
                        {
                            secondary_target = randomRaceTrack.path[track_intex + 1].gameObject;
                        }
                        else
                        {
                            if (track_intex > 0)
                            {
                                secondary_target = randomRaceTrack.path[track_intex - 1].gameObject;
                            }
                            else
                            {
                                secondary_target = randomRaceTrack.path[randomRaceTrack.path.Count - 1].gameObject;
                            }
                        }
                    }
                    else
                    {
                        secondary_target = randomRaceTrack.path[0].gameObject;
                    }

                    break;
                }
            }
        }


    }
    public override void OnOther(GameObject other) {
        if (!isServer) { return; }
        base.OnOther(other);
        // Entering a segment advances the targets. Re-entering the segment just handled, or any
        // segment while overwrite is set, is ignored.
        if (other.tag == segmentTag) {
            if(lastSegment == other.gameObject) { return; }
            if (overwrite) { return; }
            if (randomRaceTrack.raceType == RandomRaceTrackV2.RaceType.race)
            {
                reverse = false;
            }
            // Stays 0 if the segment is not on the path, so segment_old, and with it the crossing
            // rule, then starts from index 0.
            int current_segment = 0;
            for (int i = 0; i < randomRaceTrack.path.Count; i++) {
                if (other.gameObject == randomRaceTrack.path[i].gameObject) {
                    kill_timer = 15;
                    current_segment = i;
                    if (i == randomRaceTrack.cross_id)
                    {
                        if (!reverse)
                        {
                            track_intex = segment_old + 2;
                        }
                        else
                        {
                            track_intex = segment_old -2;
                        }
                    }
                    else if (!reverse)
                    {
                        track_intex = i + 1;
                    } else
                    {
                        track_intex = i - 1;
                    }

                    // The wrap is not modular: with 10 segments, crossing forward from index 9
                    // gives 11, which becomes 0 rather than 1.
                    if (track_intex > randomRaceTrack.path.Count - 1) {
                        track_intex = 0;
                    }
                    if(track_intex < 0)
                    {
                        track_intex = randomRaceTrack.path.Count-1;
                    }
                    target = randomRaceTrack.path[track_intex].gameObject;
                    h_segment = randomRaceTrack.path[track_intex];
                    if (track_intex < randomRaceTrack.path.Count - 1) {
                        if (!reverse)
                        {
                            secondary_target = randomRaceTrack.path[track_intex + 1].gameObject;
                        }
                        else
                        {
                            if (track_intex>0) {
                                secondary_target = randomRaceTrack.path[track_intex - 1].gameObject;
                            } else
                            {
                                secondary_target = randomRaceTrack.path[randomRaceTrack.path.Count-1].gameObject;
                            }
                        }
                    }
                    else {
                        secondary_target = randomRaceTrack.path[0].gameObject;
                    }

                    break;
                }
            }
            // Recorded even when the segment is not on the path; segment_old is what the crossing
            // rule reads on the next entry.
            segment_old = current_segment;
            lastSegment = other.gameObject;
            force_spawn = other.gameObject;
        }
    }
    /// <summary>
    /// Orders objects by absolute sideways offset from origin.
    /// </summary>
    private class sort_dir : IComparer<GameObject> {
        public Transform origin { get; set; }
        int IComparer<GameObject>.Compare(GameObject _objA, GameObject _objB) {
            // The absolute dot with right is the distance from the origin's forward line on either
            // side, so offsets of -3 and 2 compare as 3 and 2, and the 2 sorts first.
            float xA = Vector3.Dot(_objA.transform.position - origin.position, origin.right);
            if (xA < 0) { xA *= -1; }
            float dirA = xA;
            xA = Vector3.Dot(_objB.transform.position - origin.position, origin.right);
            if (xA < 0) { xA *= -1; }
            float dirB = xA;
            return dirA.CompareTo(dirB);
        }
    }
    /// <summary>
    /// Orders objects by distance from origin; null objects count as 999999 away.
    /// </summary>
    private class sort_dist : IComparer<GameObject> {
        public Transform origin { get; set; }
        int IComparer<GameObject>.Compare(GameObject _objA, GameObject _objB) {
            // Unity's null check also treats destroyed objects as null, so they sort to the end as
            // well.
            float distA = 999999f;
            if (_objA != null) {
                distA = Vector3.Distance(origin.position, _objA.transform.position);
            }
            float distB = 999999f;
            if (_objB != null) {
                distB = Vector3.Distance(origin.position, _objB.transform.position);
            }
            return distA.CompareTo(distB);
        }
    }
}
