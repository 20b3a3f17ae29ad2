/*
 * Handles a car's contacts and its per-physics-step visuals. A trigger hit on an object tagged
 * detectTag counts as a kill only when that object is ahead of this car and the car moves faster
 * than impactSpeed. A kill raises OnKill here and OnDeath on the victim's damager, then pauses
 * detection for a quarter second through the done flag. FixedUpdate removes cars that fall out of
 * the level and toggles the speed effects, the four mode markers and the leader marker.
 */
using System.Collections.Generic;
using UnityEngine;
using Jaltevel;

public class CarDamager : MonoBehaviour
{
    public string detectTag = "Player";
    public ArcadeCar ac;
    public ArcadeCarControlEvent OnDeath;
    public ArcadeCarControlEvent OnKill;
    public GameObjectEvent OnOther;
    public GameObjectEvent OnOtherStay;
    public CollisionEvent OnWallColl;
    public UnityEngine.Events.UnityEvent OnFail;
    public float impactSpeed = 125; //in km/h, the speed this car has to move to kill
    public List<GameObject> visualize;
    public GameObject human;
    public GameObject first;
    public bool extra;
    public ArcadeCarControl owner;
    public List<GameObject> trails;

    bool done;
    bool humanPlayer;
    CarCustomization carCustomization;

    public void SetDone()
    {
        done = true;
    }

    public void ResetDone()
    {
        done = false;
    }
    // Start is called before the first frame update
    void Start()
    {
        if (!GameMaster.loaded)
            GameMaster.load_settings();

        if (GameMaster.loaded)
        {
            try
            {
                // A value from the loaded match settings replaces the default; if reading it
                // fails, an error is logged and the inspector value stays.
                impactSpeed = (float)GameMaster.settings["match"]["car_damage_speed"];
            }
            catch { Debug.LogError("Failed to load settings"); }
        }

        if (ac == null)
        {
            ac = GetComponent<ArcadeCar>();
        }

        if (carCustomization == null)
        {
            carCustomization = GetComponent<CarCustomization>();
        }

        SetHuman();
    }
    public void SetHuman()
    {

        // With no owner, the marker and humanPlayer keep their current values.
        if (owner != null)
        {
            if (owner.GetComponent<ArcadeCarHumanControl>() == null)
            {
                human.SetActive(false);
                humanPlayer = false;
                return;
            }
            humanPlayer = true;
            human.SetActive(true);
        }
    }

    void FixedUpdate()
    {
        // Below y -100 the car counts as out of the level. All lives go at once. Destroy is
        // deferred, so OnDeath still runs in this frame; switching this component off keeps the
        // frame's later fixed steps from reporting the death again.
        if (transform.position.y < -100)
        {
            Destroy(gameObject);
            enabled = false;
            if (owner != null)
            {
                owner.Networklives = 0;
            }
            OnDeath.Invoke(owner);
        }

        if (ac != null)
        {
            // GetSpeed times 3.6 is compared in km/h with impactSpeed. For example, 40 gives 144,
            // which is above the default 125, so the effects turn on unless the car is hidden.
            if (ac.GetSpeed() * 3.6f > impactSpeed)
            {
                if(carCustomization != null && !carCustomization.out_of_range)
                    carCustomization.effects.SetActive(true);
            }
            else
            {
                if(carCustomization != null)
                    carCustomization.effects.SetActive(false);
            }
        }

        if (owner != null)
        {
            // Needs at least four entries in visualize. Only the entry matching owner.mode is
            // active, and none is when mode is outside 0 to 3.
            for (int i = 0; i < 4; i++)
            {
                visualize[i].SetActive(owner.mode == i);
            }

            // The leader marker shows only on the best player's car when that car is not driven by
            // a human.
            if(owner.gameFlowManager.bestPlayer == owner && !humanPlayer)
            {
                first.SetActive(true);
            }
            else
            {
                first.SetActive(false);
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        OnWallColl.Invoke(collision);
    }

    private void OnTriggerStay(Collider other)
    {
        OnOtherStay.Invoke(other.gameObject);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (done)
            return;

        if (other.tag == detectTag)
        {
            if (ac != null)
	        {
                // A negative dot product means the other object lies behind the plane through this
                // car facing its forward direction, so contacts from behind never kill.
                if(Vector3.Dot(other.gameObject.transform.position - ac.transform.position, ac.transform.forward) < 0)
			    {
                    return;
                }

                if (ac.GetSpeed() * 3.6f > impactSpeed)
                {
                    CarDamager damager = other.GetComponent<CarDamager>();
                    if (damager != null)
                    {
                        OnKill.Invoke(damager.owner);
                        // The victim's damager raises its own OnDeath with this car's owner as the
                        // killer.
                        damager.OnDeath.Invoke(owner);
                    }

                    done = true;
                    // Invoke calls ResetDone by name, so renaming that method stops the reset and
                    // leaves detection off.
                    Invoke("ResetDone", 0.25f);
                }
                else
                {
                    OnFail.Invoke();
                }
            }
        }
        else
        {
            OnOther.Invoke(other.gameObject);
        }
    }
}
