// Stand-in for Unity's physics (the engine is not available here): box colliders with axis-aligned
// bounds, a Rigidbody that holds velocities, and trigger and collision messages sent each fixed step
// for overlapping bounds when one side has a Rigidbody.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        internal void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 middle = transform.TransformPoint(center);
            Vector3 scale = transform.lossyScale;
            Vector3 half = new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), Mathf.Abs(size.z * scale.z)) / 2f;
            min = middle - half;
            max = middle + half;
        }
    }

    public class BoxCollider : Collider
    {
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Step()
        {
            List<Collider> colliders = Engine.objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<Collider>()).Where(c => c.enabled && !c.destroyed).ToList();
            Dictionary<Collider, Rigidbody> bodies = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            foreach (Collider a in colliders.Where(c => bodies[c] != null))
            {
                Rigidbody body = bodies[a];
                a.Bounds(out Vector3 aMin, out Vector3 aMax);
                foreach (Collider b in colliders)
                {
                    if (b == a || bodies[b] == body || now.Contains((b, a)))
                    {
                        continue;
                    }
                    b.Bounds(out Vector3 bMin, out Vector3 bMax);
                    if (aMin.x <= bMax.x && aMax.x >= bMin.x && aMin.y <= bMax.y && aMax.y >= bMin.y && aMin.z <= bMax.z && aMax.z >= bMin.z)
                    {
                        now.Add((a, b));
                    }
                }
            }
            foreach ((Collider a, Collider b) in now)
            {
                bool stay = touching.Contains((a, b));
                if (a.isTrigger || b.isTrigger)
                {
                    Notify(a, b, stay ? "OnTriggerStay" : "OnTriggerEnter");
                }
                else if (!stay)
                {
                    Notify(a, b, "OnCollisionEnter");
                }
            }
            foreach ((Collider a, Collider b) in touching.Where(p => !now.Contains(p)).ToList())
            {
                if (!a.destroyed && !b.destroyed && (a.isTrigger || b.isTrigger))
                {
                    Notify(a, b, "OnTriggerExit");
                }
            }
            touching = now;
        }

        static void Notify(Collider a, Collider b, string message)
        {
            Send(a, b, message);
            Send(b, a, message);
        }

        static void Send(Collider self, Collider other, string message)
        {
            object argument = message.StartsWith("OnCollision") ? new Collision { collider = other } : other;
            List<GameObject> targets = new List<GameObject> { self.gameObject };
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject)
            {
                targets.Add(body.gameObject);
            }
            foreach (GameObject target in targets)
            {
                foreach (Behaviour b in target.components.OfType<Behaviour>().ToList())
                {
                    if (b.onEnableCalled && !b.destroyed)
                    {
                        Engine.SendMessage(b, message, argument);
                    }
                }
            }
        }
    }
}
