/*
 * Chase camera that, while active, turns toward and moves after a followed target each frame.
 * Update computes a heading, passes it to LookAtTargetFreeCam and passes a quarter of its negative
 * to MoveToTargetFreeCam. Both methods smooth through m_look and m_follow, which Update keeps on
 * the targets while inactive.
 */
using UnityEngine;
using Multiplayer;

public class SimpleCamera : MonoBehaviour
{
    public Transform objectToFollow;
    public Transform objectToLookAt;
    public Vector3 offsetFreeCam;
    public bool active = false;
    public float speed;
    public bool follow = false;

    private float timeBetweenSteps = 0.5f;
    private float lastStep = 0.0f;
    private Vector3 m_look;
    private Vector3 m_follow;

    public float followSpeed = 10f;
    public float lookSpeed = 75f;
    private float m_camToggle;
    public int modif = 2;

    public void LookAtTargetFreeCam(Vector3 heading)
    {
        if (objectToFollow == null || objectToLookAt == null)
            return;

        // The step is distance times deltaTime, so each frame m_look closes that fraction of the
        // remaining gap, about 1/60 at 60 fps.
        m_look = Vector3.MoveTowards(m_look, heading, Vector3.Distance(m_look, heading) * Time.deltaTime);

        Quaternion rotation = Quaternion.LookRotation(m_look, Vector3.up);
        try
        {
            // Quaternion.Lerp clamps t to [0,1], so with lookSpeed 75 any frame longer than about
            // 13 ms snaps fully to the target rotation.
            transform.rotation = Quaternion.Lerp(transform.rotation, rotation, lookSpeed * Time.deltaTime);
        }
        catch { }
    }

    public void MoveToTargetFreeCam(Vector3 heading)
    {
        if (objectToFollow == null || objectToLookAt == null)
            return;

        Vector3 des = objectToFollow.position;

        des += heading;
        des += objectToFollow.forward * offsetFreeCam.z;
        des += objectToFollow.right * offsetFreeCam.x;
        des += objectToFollow.up * offsetFreeCam.y;

        try
        {
            m_follow = Vector3.MoveTowards(m_follow, des, (Vector3.Distance(m_follow, des) * Time.deltaTime)*2);

            transform.position = Vector3.Lerp(transform.position, m_follow,
             followSpeed * Time.deltaTime);
        }
        catch { }
    }

    void Update()
    {
        if (objectToFollow == null || objectToLookAt == null)
            return;

        // While inactive, keep the smoothed look direction and follow point on the targets so
        // switching on doesn't swing from stale values.
        if(!active)
        {
            m_look = objectToLookAt.position - transform.position;
            m_follow = objectToFollow.position;
            return;
        }

        Vector3 pToFollow = objectToFollow.position - transform.position;
        Vector3 pToLook = objectToLookAt.position - transform.position;

        // Integer division: a speed of 120 gives modif 2, so heading = (2·pToFollow + pToLook)/3;
        // below 50, modif is 0 and heading is just pToLook.
        modif = (int)(speed/50);

        Vector3 heading = ((pToFollow*modif) +pToLook) / (modif+1);

        if (!follow)
        {
            LookAtTargetFreeCam(pToFollow);
        }
        else
        {
            LookAtTargetFreeCam(heading);
        }

        MoveToTargetFreeCam(-heading/4);
    }
}
