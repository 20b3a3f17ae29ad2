// Stand-in for the ArcadeCar car-physics asset (not available here): plain kinematics moving the transform from the inputs each
// fixed step, keeping the car on the solid road under it (up and down ramps, turned to the surface), falling where there is none.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ArcadeCar : MonoBehaviour
{
    [Serializable]
    public class Axle
    {
        public GameObject wheelVisualLeft;
        public GameObject wheelVisualRight;
    }

    public float steer;
    public float speed;
    public bool handBrake;
    public bool boost;
    public bool jump;
    public bool fly;
    public bool reset;
    public float tilt;
    public float roll;

    public List<Axle> axles = new List<Axle>();

    const float MaxSpeed = 40f;
    const float BoostSpeed = 60f;
    const float MaxReverseSpeed = 10f;
    const float Acceleration = 15f;
    const float BoostAcceleration = 30f;
    const float CoastDeceleration = 5f;
    const float BrakeDeceleration = 25f;
    const float HandBrakeSpeed = 5f;
    const float TurnRate = 180f;
    const float AirTurnRate = 60f;
    const float JumpSpeed = 6f;
    const float FallSpeed = 10f;
    const float StepHeight = 6f;
    const float SnapDepth = 1.5f;

    float forwardSpeed;
    bool airborne;

    public float GetSpeed()
    {
        return forwardSpeed;
    }

    void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime;
        Rigidbody body = GetComponent<Rigidbody>();
        if (body != null)
        {
            forwardSpeed = Vector3.Dot(body.velocity, MoveDirection());
        }
        if (reset)
        {
            Upright();
            forwardSpeed = 0f;
        }

        float throttle = Math.Clamp(speed, -1f, 1f);
        if (handBrake)
        {
            forwardSpeed = MoveTowards(forwardSpeed, throttle * HandBrakeSpeed, BrakeDeceleration * dt);
        }
        else if (throttle > 0f)
        {
            forwardSpeed = MoveTowards(forwardSpeed, throttle * (boost ? BoostSpeed : MaxSpeed), (boost ? BoostAcceleration : Acceleration) * dt);
        }
        else if (throttle < 0f)
        {
            forwardSpeed = MoveTowards(forwardSpeed, throttle * MaxReverseSpeed, Acceleration * dt);
        }
        else
        {
            forwardSpeed = MoveTowards(forwardSpeed, 0f, CoastDeceleration * dt);
        }

        float grip = Math.Clamp(forwardSpeed / 10f, -1f, 1f);
        transform.Rotate(0f, Math.Clamp(steer, -1f, 1f) * TurnRate * grip * dt, 0f);
        if (fly || airborne)
        {
            transform.Rotate(Math.Clamp(tilt, -1f, 1f) * AirTurnRate * dt, 0f, -Math.Clamp(roll, -1f, 1f) * AirTurnRate * dt);
        }

        float verticalSpeed = 0f;
        if (jump)
        {
            verticalSpeed = JumpSpeed;
            airborne = true;
        }
        else if (airborne && !fly)
        {
            verticalSpeed = -FallSpeed;
        }

        Vector3 velocity = MoveDirection() * forwardSpeed + Vector3.up * verticalSpeed;
        Vector3 position = transform.position + velocity * dt;
        if (fly && !jump)
        {
            airborne = false;
        }
        else if (!jump)
        {
            RaycastHit ground = Ground(position);
            if (ground.collider != null && ground.point.y >= position.y - (airborne ? 0f : SnapDepth))
            {
                position = new Vector3(position.x, ground.point.y, position.z);
                airborne = false;
                Align(ground.normal);
                velocity = transform.forward * forwardSpeed;
            }
            else
            {
                airborne = true;
            }
        }
        transform.position = position;
        if (body != null)
        {
            body.velocity = velocity;
        }
    }

    void Upright()
    {
        Vector3 heading = transform.forward;
        float yaw = MathF.Atan2(heading.x, heading.z) * 180f / MathF.PI;
        transform.rotation = Quaternion.Euler(0f, yaw, 0f);
    }

    RaycastHit Ground(Vector3 position)
    {
        RaycastHit ground = new RaycastHit();
        foreach (RaycastHit hit in Physics.RaycastAll(position + Vector3.up * StepHeight, Vector3.down, StepHeight + SnapDepth))
        {
            if (hit.collider.attachedRigidbody == null && (ground.collider == null || hit.distance < ground.distance))
            {
                ground = hit;
            }
        }
        return ground;
    }

    void Align(Vector3 normal)
    {
        Vector3 heading = transform.forward;
        Vector3 along = heading - normal * Vector3.Dot(heading, normal);
        if (along.magnitude > 0.0001f)
        {
            transform.rotation = Quaternion.LookRotation(along, normal);
        }
    }

    Vector3 MoveDirection()
    {
        Vector3 forward = transform.forward;
        if (fly || !airborne)
        {
            return forward;
        }
        Vector3 flat = new Vector3(forward.x, 0f, forward.z);
        float length = flat.magnitude;
        return length > 0.0001f ? flat / length : new Vector3(0f, 0f, 1f);
    }

    static float MoveTowards(float current, float target, float maxDelta)
    {
        if (Math.Abs(target - current) <= maxDelta)
        {
            return target;
        }
        return current + Math.Sign(target - current) * maxDelta;
    }
}
