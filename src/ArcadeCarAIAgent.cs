/*
 * An ML-Agents agent that drives an ArcadeCar along the segment path of a RandomRaceTrackV2,
 * aiming at the current target segment and looking ahead to the one after it. ResetScene picks a
 * random start, places the car above it and sets target and secondary_target. OnStay moves
 * path_index on when the car touches the target, wrapping at either end in the direction set by
 * reverse, and restarts the ten-second timer. Observations, rewards and episode ends all read that
 * shared state. When selfCheck is false, the timer, trigger handling and episode ends are skipped,
 * and a caller such as ArcadeCarAILearn supplies ac and calls OnStay and ResetScene.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.MLAgents;
using Unity.MLAgents.Sensors;

public class ArcadeCarAIAgent : Agent
{
    public ArcadeCar ac;
    public RandomRaceTrackV2 rr;
    public List<RandomRaceTrackV2.MapSegment> path;

    /// <summary>
    /// target is the segment to reach next; secondary_target is the one after it in the travel
    /// direction, used for lookahead.
    /// </summary>
    public GameObject target,secondary_target,closest_player;
    /// <summary>
    /// segments counts the target hits left before the episode ends in selfCheck mode; ResetScene
    /// sets it to path.Count, so one full lap ends the episode.
    /// </summary>
    public int path_index,segments;

    public bool reverse = false;
    /// <summary>
    /// Seconds left to reach the target; ResetScene and each target hit set it back to 10, and
    /// Update counts it down only in selfCheck mode.
    /// </summary>
    public float timer = 10.0f;
    public string segmentTag = "Segment";
    public bool selfCheck = true;

    public override void Initialize()
    {
        ResetScene();
    }

    public override void CollectObservations(VectorSensor sensor)
    {
        // Without a car or a target, no observations are added for this step.
        if (ac == null || target == null)
        {
            return;
        }

        Vector3 localTarget = target.transform.position;
        Vector3 secondary = secondary_target.transform.position;

        Vector3 dirToTarget = localTarget - ac.transform.position;
        Vector3 dirToSecondaryTarget = secondary - ac.transform.position;

        Debug.DrawRay(ac.transform.position, dirToSecondaryTarget, Color.yellow); 
        Debug.DrawRay(ac.transform.position, dirToTarget, Color.red); 

        // Neither product is normalised, so dirForward and dirRight scale with distance: positive
        // when the target is ahead or to the right.
        float dirForward = Vector3.Dot(dirToTarget, ac.transform.forward);
        float dirRight = Vector3.Dot(dirToTarget, ac.transform.right);
        float distTarget = Vector3.Distance(ac.transform.position, localTarget);

        // The same two values for the secondary target.
        float dirRight2 = Vector3.Dot(dirToSecondaryTarget, ac.transform.right);
        float distTarget2 = Vector3.Distance(ac.transform.position, secondary);

        // Seven values in a fixed order; a trained model expects this count and order, so changing
        // either invalidates it.
        sensor.AddObservation(dirForward);
        sensor.AddObservation(dirRight);
        sensor.AddObservation(timer);
        sensor.AddObservation(distTarget);

        sensor.AddObservation(dirRight2);
        sensor.AddObservation(distTarget2);

        sensor.AddObservation(ac.GetSpeed());
    }

    public override void OnActionReceived(float[] vectorAction)
    {
        if (ac == null || target == null)
        {
            return;
        }

        // Action 0 is throttle and action 1 is steering, each clamped then doubled, so ac receives
        // values in [-2, 2]; only an action 2 of exactly 1 applies the handbrake.
        float steer = 2.0f * Mathf.Clamp(vectorAction[1], -1.0f, 1.0f);
        float accelerate = 2.0f * Mathf.Clamp(vectorAction[0], -1.0f, 1.0f);
        bool brake = false;

        if (vectorAction[2] == 1)
        {
            brake = true;
        }

        ac.steer = steer;
        ac.speed = accelerate;
        ac.handBrake = brake;

        // Speed tiers, for example: 120 km/h sets 0.25, 70 sets 0.1, -60 sets 0.025, and anything
        // between -50 and 50 sets nothing; SetReward replaces the step reward rather than adding
        // to it.
        float curSpeed = ac.GetSpeed() * 3.6f; //KMH

        if (curSpeed > 100.0f) { SetReward(+0.25f); }
        else if (curSpeed > 50.0f) { SetReward(+0.1f); }
        else if (curSpeed < -50.0f){ SetReward(+0.025f); }

        // The timeout gives -1 and ends the episode.
        if (selfCheck)
        {
            // All has been used, reset
            if (segments < 1) { EndEpisode(); }

            // Lost? ... Reset
            if (timer < 0.0f) { SetReward(-1.0f); EndEpisode(); }
        }
    }

    /// <summary>
    /// Hand-written driver for heuristic mode, filling the same three action slots that
    /// OnActionReceived reads.
    /// </summary>
    public override void Heuristic(float[] actionsOut)
    {
        if (ac == null || target == null)
        {
            actionsOut[0] = 0.0f;
            actionsOut[1] = 0.0f;
            actionsOut[2] = 0.0f;
            return;
        }

        Vector3 localTarget = target.transform.position;
        Vector3 secondary = secondary_target.transform.position;

        Vector3 dirToTarget = localTarget - ac.transform.position;
        Vector3 dirToSecondaryTarget = secondary - ac.transform.position;

        float segDistance = Vector3.Distance(localTarget, secondary);
        // mult blends the aim between target and secondary by speed: km/h divided by 50,
        // truncated, so 120 km/h gives 2; segments more than 60 apart force 4.
        int mult = (int)(ac.GetSpeed() * 3.6f / 50.0f);

        if (segDistance > 60.0f)
        {
            mult = 4;
        }

        // For mult 2 the aim is (2·target + secondary)/3 relative to the car; mult 0 aims straight
        // at the target and anything above 2 at the secondary.
        Vector3 newDir = ((dirToTarget * mult) + dirToSecondaryTarget) / (mult + 1);

        if (mult == 0)
        {
            newDir = dirToTarget;
        }
        if (mult > 2)
        {
            newDir = dirToSecondaryTarget;
        }   

        Debug.DrawRay(ac.transform.position, newDir, Color.green); 
        Debug.DrawRay(ac.transform.position, dirToTarget, Color.red); 

        float distTarget = Vector3.Distance(ac.transform.position, localTarget);

        float relativeDir = Vector3.Dot(dirToTarget, ac.transform.forward);
        float relativeDir2 = Vector3.Dot(newDir, ac.transform.right);

        // When newDir is the blended point, angle is the sine of the bearing to it: below 0.1
        // steering is zeroed, and above 0.75 with the target ahead the handbrake is set.
        float avgDist = Vector3.Distance(((localTarget * mult) + secondary) / (mult + 1), ac.transform.position);
        float angle = relativeDir2 / avgDist;

        if (Mathf.Abs(angle) < 0.1f)
        {
            relativeDir2 = 0.0f;
        }

        if (Mathf.Abs(angle) > 0.75f && relativeDir > 0.0f)
        {
            actionsOut[2] = 1.0f;
        }
        else
        {
            actionsOut[2] = 0.0f;
        }
        
        // Within 10 units of the target, throttle and steering slots are not written.
        if (distTarget > 10.0f)
        {
            actionsOut[0] = relativeDir;

            // Target behind: full lock, with direction from the sign of angle.
            if (relativeDir < 0.0f)
            {
                if (angle < 0.0f) { actionsOut[1] = 1.0f; }
                else { actionsOut[1] = -1.0f; }
            }
            else
            {
                actionsOut[1] = relativeDir2;
            }
        }

        float curSpeed = ac.GetSpeed() * 3.6f; //KMH

        // Same tiers as OnActionReceived, except reversing earns 0.05.
        if (curSpeed > 100.0f) { SetReward(+0.25f); }
        else if (curSpeed > 50.0f) { SetReward(+0.1f); }
        else if (curSpeed < -50.0f){ SetReward(+0.05f); }
    }

    public override void OnEpisodeBegin()
    {
        ResetScene();
    }

    public void ResetScene()
    {
        if (rr == null)
        {
            rr = (RandomRaceTrackV2)FindObjectOfType(typeof(RandomRaceTrackV2));
        }

        path = rr.path;
        // The car starts at path_index; target is the segment after it, and path_index moves on to
        // it.
        path_index = Random.Range(0, path.Count);
        // Reset together with the timer so each episode starts with a full lap and 10 s.
        segments = path.Count;

        timer = 10.0f;

        if (selfCheck)
        {
            // The car starts 15 units above its start segment, and its velocities are zeroed below
            // so it drops from rest.
            ac.transform.position = new Vector3(path[path_index].gameObject.transform.position.x, path[path_index].gameObject.transform.position.y + 15.0f, path[path_index].gameObject.transform.position.z);

            int tmp_i = path_index;

            // At the last index tmp_i becomes -1, so target wraps to path[0].
            if ((tmp_i + 1) >= path.Count)
            {
                tmp_i = -1;
            }

            target = path[tmp_i + 1].gameObject;
            path_index = tmp_i + 1;

            // Same wrap for the secondary. With 5 segments and path_index 3, target is path[4] and
            // tmp_i becomes -2, giving path[0]. ResetScene always sets targets forward, whatever
            // reverse is.
            if ((tmp_i + 2) >= path.Count)
            {
                tmp_i = -2;
            }

            secondary_target = path[tmp_i + 2].gameObject;

            ac.GetComponent<Rigidbody>().velocity = Vector3.zero;
            ac.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        }
    }

    private void Update()
    {
        if (selfCheck)
        {
            timer -= Time.deltaTime;
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (selfCheck)
        {
            OnStay(other.gameObject);
        }
    }

    public void OnStay(GameObject other)
    {
        // Only the current target counts, or any segment when no target is set; then the index is
        // looked up in path, and stays unchanged if the segment is not in it.
        if (other.tag == segmentTag)
        {
            if (target == other || target == null)
            {
                if (target == null)
                {
                    for (int i = 0; i < path.Count; i++)
                    {
                        if (path[i].gameObject == other)
                        {
                            path_index = i;
                            break;
                        }
                    }
                }

                if (!reverse)
                {
                    path_index += 1;
                }
                else
                {
                    path_index -= 1;
                }

                if (selfCheck)
                {
                    segments -= 1;
                }

                // Past the last segment forward travel wraps to 0.
                if (path_index > path.Count - 1)
                {
                    path_index = 0;
                    // All three branches give 0.1 × timer, so reaching the target with 7 s left
                    // earns 0.7.
                    SetReward(0.1f * timer);
                }
                else if (path_index < 0)
                {
                    path_index = path.Count - 1;
                    SetReward(0.1f * timer);
                }
                else
                {
                    SetReward(0.1f * timer);
                }
                
                target = path[path_index].gameObject;

                // The secondary is the next segment in the travel direction, wrapping between the
                // last and first index.
                if (path_index < path.Count - 1)
                {
                    if (!reverse)
                    {
                        secondary_target = path[path_index + 1].gameObject;
                    }
                    else if (path_index > 0)
                    {
                        secondary_target = path[path_index - 1].gameObject;
                    }
                    else
                    {
                        secondary_target = path[path.Count - 1].gameObject;
                    }
                }
                else if (!reverse)
                {
                    secondary_target = path[0].gameObject;
                }
                else
                {
                    secondary_target = path[path_index - 1].gameObject;
                }

                timer = 10.0f;
            }
        }
    }
}
