// Stand-in for Unity's physics (the engine is not available here): box colliders that turn with their
// transform, a Rigidbody that holds velocities, trigger and collision messages sent each fixed step for
// overlapping boxes when one side has a Rigidbody, solid colliders of two Rigidbodies pushed apart
// sideways, and rays against solid colliders.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Every collider here is an oriented box built from center and size, scaled by the lossy
    /// scale, whereas Unity keeps center and size on BoxCollider only and gives other collider
    /// types their own shapes.
    /// </summary>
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

        Vector3[] Edges()
        {
            Quaternion turn = transform.rotation;
            Vector3 half = Vector3.Scale(size, transform.lossyScale) / 2f;
            return new[] { turn * new Vector3(half.x, 0, 0), turn * new Vector3(0, half.y, 0), turn * new Vector3(0, 0, half.z) };
        }

        static float Reach(Vector3[] edges, Vector3 axis)
        {
            return edges.Sum(e => Mathf.Abs(Vector3.Dot(e, axis)));
        }

        internal void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 middle = transform.TransformPoint(center);
            Vector3[] edges = Edges();
            Vector3 reach = new Vector3(Reach(edges, Vector3.right), Reach(edges, Vector3.up), Reach(edges, Vector3.forward));
            min = middle - reach;
            max = middle + reach;
        }

        // Turned boxes touch unless some face or edge direction of either keeps them apart.
        internal bool Overlaps(Collider other)
        {
            Vector3[] mine = Edges();
            Vector3[] theirs = other.Edges();
            Vector3 apart = other.transform.TransformPoint(other.center) - transform.TransformPoint(center);
            List<Vector3> axes = mine.Concat(theirs).ToList();
            axes.AddRange(mine.SelectMany(e => theirs.Select(t => Vector3.Cross(e, t))));
            foreach (Vector3 axis in axes.Where(a => a.sqrMagnitude > 1e-6f).Select(a => a.normalized))
            {
                if (Mathf.Abs(Vector3.Dot(apart, axis)) > Reach(mine, axis) + Reach(theirs, axis))
                {
                    return false;
                }
            }
            return true;
        }

        internal bool Ray(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            Quaternion turn = transform.rotation;
            Vector3 half = Vector3.Scale(size, transform.lossyScale) / 2f;
            Vector3 from = Quaternion.Inverse(turn) * (origin - transform.TransformPoint(center));
            Vector3 way = Quaternion.Inverse(turn) * direction;
            float[] start = { from.x, from.y, from.z };
            float[] step = { way.x, way.y, way.z };
            float[] reach = { Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z) };
            float near = float.NegativeInfinity;
            float far = float.PositiveInfinity;
            int face = 0;
            for (int axis = 0; axis < 3; axis++)
            {
                if (step[axis] == 0)
                {
                    if (Mathf.Abs(start[axis]) > reach[axis])
                    {
                        near = float.PositiveInfinity;
                    }
                    continue;
                }
                float enter = (-Mathf.Sign(step[axis]) * reach[axis] - start[axis]) / step[axis];
                if (enter > near)
                {
                    near = enter;
                    face = axis;
                }
                far = Mathf.Min(far, (Mathf.Sign(step[axis]) * reach[axis] - start[axis]) / step[axis]);
            }
            distance = near;
            Vector3 side = face == 0 ? Vector3.right : face == 1 ? Vector3.up : Vector3.forward;
            normal = turn * (side * -Mathf.Sign(step[face]));
            return near >= 0 && near <= far;
        }
    }

    public class BoxCollider : Collider
    {
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// The stub only stores these; Physics.Step never reads them, unlike Unity, which moves a
        /// non-kinematic body by its velocity each physics step.
        /// </summary>
        public Vector3 velocity;
        public Vector3 angularVelocity;
    }

    public class Collision
    {
        /// <summary>
        /// Only the other collider is set here; the contacts, relative velocity, impulse and
        /// rigidbody that Unity's Collision carries are missing.
        /// </summary>
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static List<Collider> colliders = new List<Collider>();

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            direction = direction.normalized;
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in colliders)
            {
                // Trigger colliders are skipped, whereas Unity hits them by default; there is no
                // layer mask, and the colliders searched are those gathered by the last Step.
                if (!c.isTrigger && !c.destroyed && c.Ray(origin, direction, out float distance, out Vector3 normal) && distance <= maxDistance)
                {
                    hits.Add(new RaycastHit { point = origin + direction * distance, normal = normal, distance = distance, collider = c });
                }
            }
            return hits.ToArray();
        }

        internal static void Step()
        {
            colliders = Engine.objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<Collider>()).Where(c => c.enabled && !c.destroyed).ToList();
            Dictionary<Collider, Rigidbody> bodies = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            // Only solid colliders on two different Rigidbodies are pushed apart, half each way
            // along x or z with no regard to mass; Unity also resolves vertical overlap and stops
            // bodies at colliders without a Rigidbody.
            Separate(colliders.Where(c => bodies[c] != null && !c.isTrigger).ToList(), bodies);
            Dictionary<Collider, (Vector3 min, Vector3 max)> bounds = new Dictionary<Collider, (Vector3, Vector3)>();
            foreach (Collider c in colliders)
            {
                c.Bounds(out Vector3 min, out Vector3 max);
                bounds[c] = (min, max);
            }
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            foreach (Collider a in colliders.Where(c => bodies[c] != null))
            {
                Rigidbody body = bodies[a];
                (Vector3 aMin, Vector3 aMax) = bounds[a];
                foreach (Collider b in colliders)
                {
                    if (b == a || bodies[b] == body || now.Contains((b, a)))
                    {
                        continue;
                    }
                    (Vector3 bMin, Vector3 bMax) = bounds[b];
                    if (aMin.x <= bMax.x && aMax.x >= bMin.x && aMin.y <= bMax.y && aMax.y >= bMin.y && aMin.z <= bMax.z && aMax.z >= bMin.z && a.Overlaps(b))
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
                    // Solid pairs get only OnCollisionEnter, whereas Unity also sends
                    // OnCollisionStay while they touch and OnCollisionExit when they part.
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

        static void Separate(List<Collider> solid, Dictionary<Collider, Rigidbody> bodies)
        {
            for (int i = 0; i < solid.Count; i++)
            {
                for (int j = i + 1; j < solid.Count; j++)
                {
                    Collider a = solid[i];
                    Collider b = solid[j];
                    a.Bounds(out Vector3 aMin, out Vector3 aMax);
                    b.Bounds(out Vector3 bMin, out Vector3 bMax);
                    float x = Mathf.Min(aMax.x - bMin.x, bMax.x - aMin.x);
                    float z = Mathf.Min(aMax.z - bMin.z, bMax.z - aMin.z);
                    if (bodies[a] == bodies[b] || x <= 0 || z <= 0 || aMin.y > bMax.y || aMax.y < bMin.y || !a.Overlaps(b))
                    {
                        continue;
                    }
                    Vector3 push = x < z ? new Vector3(aMin.x + aMax.x < bMin.x + bMax.x ? -x : x, 0, 0) : new Vector3(0, 0, aMin.z + aMax.z < bMin.z + bMax.z ? -z : z);
                    bodies[a].transform.position += push / 2f;
                    bodies[b].transform.position -= push / 2f;
                }
            }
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
