// Stand-in for the Unity engine: colliders as world boxes, rigidbodies, physics queries and contact messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity also defines FreezeRotationX, FreezeRotationY, FreezeRotationZ and FreezePosition,
    /// which this stub leaves out; FreezeRotation still holds the combined bits of the three
    /// rotation flags.
    /// </summary>
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    /// <summary>
    /// Center and size sit on Collider itself here, while Unity gives them only to BoxCollider;
    /// spheres, capsules and meshes have no shape of their own here.
    /// </summary>
    public class Collider : Component
    {
        [SerializeField] private bool _enabled = true;
        [SerializeField] private bool _isTrigger;
        [SerializeField] private Vector3 _center;
        [SerializeField] private Vector3 _size = Vector3.one;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public bool isTrigger
        {
            get { return _isTrigger; }
            set { _isTrigger = value; }
        }

        public Vector3 center
        {
            get { return _center; }
            set { _center = value; }
        }

        public Vector3 size
        {
            get { return _size; }
            set { _size = value; }
        }

        // The world axis-aligned box around the rotated, scaled local box.
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 s = t.lossyScale;
                Quaternion r = t.rotation;
                Vector3 e = Vector3.Abs(Vector3.Scale(_size * 0.5f, s));
                Vector3 ax = Vector3.Abs(r * new Vector3(e.x, 0, 0)), ay = Vector3.Abs(r * new Vector3(0, e.y, 0)), az = Vector3.Abs(r * new Vector3(0, 0, e.z));
                return new Bounds(t.position + r * Vector3.Scale(_center, s), (ax + ay + az) * 2f);
            }
        }

        internal bool Live
        {
            get { return !m_Destroyed && _enabled && gameObject.activeInHierarchy; }
        }

        internal Rigidbody Body
        {
            get
            {
                for (Transform t = transform; !ReferenceEquals(t, null); t = t._parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (!ReferenceEquals(rb, null))
                    {
                        return rb;
                    }
                }
                return null;
            }
        }
    }

    public class Rigidbody : Component
    {
        [SerializeField] private bool _isKinematic;
        [SerializeField] private RigidbodyConstraints _constraints;

        public bool isKinematic
        {
            get { return _isKinematic; }
            set { _isKinematic = value; }
        }

        public RigidbodyConstraints constraints
        {
            get { return _constraints; }
            set { _constraints = value; }
        }

        public bool freezeRotation
        {
            get { return (_constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
            set { _constraints = value ? _constraints | RigidbodyConstraints.FreezeRotation : _constraints & ~RigidbodyConstraints.FreezeRotation; }
        }

        public Vector3 velocity { get; set; }
    }

    public class Collision
    {
        internal Collision(Collider other)
        {
            collider = other;
        }

        public Collider collider { get; private set; }

        public GameObject gameObject
        {
            get { return collider.gameObject; }
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }

    public static class Physics
    {
        // Overlapping pairs of colliders by their ids, the one made first in the high half.
        private static HashSet<long> _contacts = new HashSet<long>();

        /// <summary>
        /// The default mask of -1 takes in every layer, the Ignore Raycast layer too, while Unity's
        /// default, Physics.DefaultRaycastLayers, leaves that layer out.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -1)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (RaycastHit h in Cast(ray.origin, ray.direction, maxDistance, layerMask))
            {
                if (!found || h.distance < hitInfo.distance)
                {
                    hitInfo = h;
                    found = true;
                }
            }
            return found;
        }

        /// <summary>
        /// As with Raycast, the default of -1 also hits the Ignore Raycast layer, which Unity's
        /// default skips.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = -1)
        {
            return Cast(origin, direction.normalized, distance, layerMask).ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
        {
            var list = new List<Collider>();
            foreach (Collider c in Live(layerMask))
            {
                Bounds b = c.bounds;
                Vector3 lo = b.min, hi = b.max;
                var nearest = new Vector3(Mathf.Clamp(position.x, lo.x, hi.x), Mathf.Clamp(position.y, lo.y, hi.y), Mathf.Clamp(position.z, lo.z, hi.z));
                if ((nearest - position).sqrMagnitude <= radius * radius)
                {
                    list.Add(c);
                }
            }
            return list.ToArray();
        }

        private static List<Collider> Live(int layerMask)
        {
            var list = new List<Collider>();
            foreach (Collider c in Engine.Colliders)
            {
                if (c.Live && (layerMask & (1 << c.gameObject.layer)) != 0)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        // Slab test against each box; a ray starting inside a box does not hit it.
        private static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Live(layerMask))
            {
                Bounds b = c.bounds;
                float[] org = { origin.x, origin.y, origin.z }, dir = { direction.x, direction.y, direction.z }, lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
                float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
                int axis = -1;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    if (Math.Abs(dir[i]) < 1e-8f)
                    {
                        miss = org[i] < lo[i] || org[i] > hi[i];
                        continue;
                    }
                    float t1 = (lo[i] - org[i]) / dir[i], t2 = (hi[i] - org[i]) / dir[i];
                    if (t1 > t2)
                    {
                        float tt = t1;
                        t1 = t2;
                        t2 = tt;
                    }
                    if (t1 > tmin)
                    {
                        tmin = t1;
                        axis = i;
                    }
                    tmax = Math.Min(tmax, t2);
                    miss = tmin > tmax;
                }
                if (miss || axis < 0 || tmin < 0 || tmin > maxDistance)
                {
                    continue;
                }
                var n = new float[3];
                n[axis] = dir[axis] > 0 ? -1 : 1;
                hits.Add(new RaycastHit { collider = c, distance = tmin, point = origin + direction * tmin, normal = new Vector3(n[0], n[1], n[2]) });
            }
            return hits;
        }

        // Once a frame: moves non-kinematic bodies by their velocity (no gravity), then sends the
        // enter messages for boxes of a body that start to overlap another box.
        internal static void Step()
        {
            // Bodies move with no collision response, so solid bodies pass through each other,
            // where Unity would push them apart.
            foreach (Rigidbody rb in Engine.Bodies.ToArray())
            {
                if (rb.m_Destroyed || rb.isKinematic || !rb.gameObject.activeInHierarchy || rb.velocity == Vector3.zero)
                {
                    continue;
                }
                Vector3 v = rb.velocity * Time.deltaTime;
                RigidbodyConstraints c = rb.constraints;
                rb.transform.position += new Vector3((c & RigidbodyConstraints.FreezePositionX) != 0 ? 0 : v.x, (c & RigidbodyConstraints.FreezePositionY) != 0 ? 0 : v.y, (c & RigidbodyConstraints.FreezePositionZ) != 0 ? 0 : v.z);
            }
            var live = new List<Collider>();
            var boxes = new List<Bounds>();
            foreach (Collider c in Engine.Colliders)
            {
                if (c.Live)
                {
                    live.Add(c);
                    boxes.Add(c.bounds);
                }
            }
            var now = new HashSet<long>();
            var entered = new List<Collider[]>();
            // Unity also sends OnCollisionStay, OnCollisionExit, OnTriggerStay and OnTriggerExit,
            // but this stub sends only enter messages. It also sends OnCollisionEnter when a
            // kinematic body touches a collider that has no non-kinematic body, which Unity does
            // not do.
            for (int i = 0; i < live.Count; i++)
            {
                Rigidbody body = live[i].Body;
                if (ReferenceEquals(body, null))
                {
                    continue;
                }
                for (int j = 0; j < live.Count; j++)
                {
                    if (i == j || !boxes[i].Intersects(boxes[j]) || ReferenceEquals(live[j].Body, body))
                    {
                        continue;
                    }
                    Collider first = live[i].m_InstanceId < live[j].m_InstanceId ? live[i] : live[j];
                    Collider second = ReferenceEquals(first, live[i]) ? live[j] : live[i];
                    long key = ((long)first.m_InstanceId << 32) | (uint)second.m_InstanceId;
                    if (now.Add(key) && !_contacts.Contains(key))
                    {
                        entered.Add(new[] { first, second });
                    }
                }
            }
            _contacts = now;
            foreach (Collider[] pair in entered)
            {
                Collider a = pair[0];
                Collider b = pair[1];
                if (a.isTrigger || b.isTrigger)
                {
                    Send(a, "OnTriggerEnter", b);
                    Send(b, "OnTriggerEnter", a);
                }
                else
                {
                    Send(a, "OnCollisionEnter", new Collision(b));
                    Send(b, "OnCollisionEnter", new Collision(a));
                }
            }
        }

        // To the collider's object and, when elsewhere, to its body's object.
        private static void Send(Collider to, string message, object arg)
        {
            if (!to.Live)
            {
                return;
            }
            GameObject go = to.gameObject;
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = to.Body;
            if (!ReferenceEquals(rb, null) && !ReferenceEquals(rb.gameObject, go))
            {
                rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            }
        }

        internal static void Reset()
        {
            _contacts = new HashSet<long>();
        }
    }
}
