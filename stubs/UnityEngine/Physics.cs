/*
 * Stands in for the Unity engine: colliders (sphere, box, capsule, in world space through their
 * transform), rigidbodies moved by their velocity and forces, raycasts against the active
 * colliders, and OnTriggerEnter/OnCollisionEnter when shapes start to overlap. There is no
 * collision response and no gravity: nothing here stands on a floor.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5,
    }

    public struct RaycastHit
    {
        internal Collider m_collider;

        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get { return m_collider; } }
        public Transform transform { get { return m_collider != null ? m_collider.transform : null; } }
        public Rigidbody rigidbody { get { return m_collider != null ? m_collider.attachedRigidbody : null; } }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
    }

    public class Collision
    {
        internal Collider m_collider;
        internal ContactPoint[] m_contacts;

        public Collider collider { get { return m_collider; } }
        public Transform transform { get { return m_collider.transform; } }
        public GameObject gameObject { get { return m_collider.gameObject; } }
        public Rigidbody rigidbody { get { return m_collider.attachedRigidbody; } }
        public ContactPoint[] contacts { get { return m_contacts; } }
    }

    public class Rigidbody : Component
    {
        [SerializeField] bool m_isKinematic;
        [SerializeField] float m_mass = 1f;
        [SerializeField] float m_maxAngularVelocity = 7f;
        Vector3 m_velocity;
        Vector3 m_angularVelocity;
        Vector3 m_force;
        Vector3 m_torque;

        public bool isKinematic { get { return m_isKinematic; } set { m_isKinematic = value; } }
        public float maxAngularVelocity { get { return m_maxAngularVelocity; } set { m_maxAngularVelocity = value; } }
        public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; } }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            m_force += ToAcceleration(force, mode);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            // Torque becomes angular acceleration by dividing by the mass (Force/Impulse) or not
            // at all (Acceleration/VelocityChange); Unity divides by the body's inertia tensor
            // instead, so spin rates here differ from Unity's for the same torque.
            m_torque += ToAcceleration(torque, mode);
        }

        // Kept as "acceleration per second" for Force/Acceleration, and as a change of speed at once
        // (scaled by 1 / deltaTime at the step) for Impulse/VelocityChange.
        Vector3 ToAcceleration(Vector3 v, ForceMode mode)
        {
            float dt = Time.deltaTime > 0f ? Time.deltaTime : Host.FRAME_TIME;
            switch (mode)
            {
                case ForceMode.Impulse:
                    return v / (m_mass * dt);
                case ForceMode.VelocityChange:
                    return v / dt;
                case ForceMode.Acceleration:
                    return v;
                default:
                    return v / m_mass;
            }
        }

        internal void Step(float dt)
        {
            if (m_isKinematic || !gameObject.activeInHierarchy)
            {
                m_force = Vector3.zero;
                m_torque = Vector3.zero;
                return;
            }
            // Velocity and angular velocity carry over unchanged between steps apart from the
            // angular cap: there is no drag here, while a Unity rigidbody by default has an
            // angular drag of 0.05 that slowly damps its spin.
            m_velocity += m_force * dt;
            m_angularVelocity += m_torque * dt;
            if (m_angularVelocity.magnitude > m_maxAngularVelocity)
            {
                m_angularVelocity = m_angularVelocity.normalized * m_maxAngularVelocity;
            }
            m_force = Vector3.zero;
            m_torque = Vector3.zero;
            transform.position += m_velocity * dt;
            float degrees = m_angularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (degrees > 0f)
            {
                transform.rotation = Quaternion.AngleAxis(degrees, m_angularVelocity) * transform.rotation;
            }
        }
    }

    public abstract class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }

        internal bool Active { get { return m_Enabled && !m_destroyed && gameObject.activeInHierarchy && Engine.CanRun(gameObject); } }

        // The world centre of the shape and the point of the shape closest to p (p itself when inside).
        internal abstract Vector3 WorldCenter { get; }
        // A radius around WorldCenter that holds the whole shape (to skip pairs far apart).
        internal abstract float BoundRadius { get; }
        internal abstract Vector3 ClosestPoint(Vector3 p);
        // The distance along the ray (direction normalized) to the shape's surface; origins inside do not hit.
        internal abstract bool Intersect(Ray ray, out float distance, out Vector3 normal);

        internal static float MaxAbs(float a, float b) { return Math.Max(Math.Abs(a), Math.Abs(b)); }

        internal static bool RaySphere(Ray ray, Vector3 center, float radius, out float distance)
        {
            Vector3 oc = ray.origin - center;
            float b = Vector3.Dot(oc, ray.direction);
            float c = oc.sqrMagnitude - radius * radius;
            distance = 0f;
            if (c <= 0f)
            {
                return false;
            }
            float disc = b * b - c;
            if (disc < 0f || b > 0f)
            {
                return false;
            }
            distance = -b - (float)Math.Sqrt(disc);
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return m_Radius * MaxAbs(MaxAbs(s.x, s.y), s.z);
            }
        }

        internal override Vector3 WorldCenter { get { return transform.TransformPoint(m_Center); } }
        internal override float BoundRadius { get { return WorldRadius; } }

        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 c = WorldCenter;
            float r = WorldRadius;
            Vector3 d = p - c;
            return d.magnitude <= r ? p : c + d.normalized * r;
        }

        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            Vector3 c = WorldCenter;
            bool hit = RaySphere(ray, c, WorldRadius, out distance);
            normal = hit ? (ray.GetPoint(distance) - c).normalized : Vector3.zero;
            return hit;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override Vector3 WorldCenter { get { return transform.TransformPoint(m_Center); } }
        internal override float BoundRadius { get { return (Vector3.Scale(m_Size, transform.lossyScale) * 0.5f).magnitude; } }

        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 local = transform.InverseTransformPoint(p) - m_Center;
            Vector3 half = m_Size * 0.5f;
            Vector3 clamped = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y), Mathf.Clamp(local.z, -half.z, half.z));
            return clamped == local ? p : transform.TransformPoint(m_Center + clamped);
        }

        // A slab test in the box's own space; the ray's parameter is the same in both spaces.
        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            Vector3 o = transform.InverseTransformPoint(ray.origin) - m_Center;
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - m_Center - o;
            Vector3 half = m_Size * 0.5f;
            float tMin = float.NegativeInfinity;
            float tMax = float.PositiveInfinity;
            int axis = -1;
            distance = 0f;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < -half[i] || o[i] > half[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-half[i] - o[i]) / d[i];
                float t2 = (half[i] - o[i]) / d[i];
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                }
                if (t1 > tMin)
                {
                    tMin = t1;
                    axis = i;
                }
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax)
                {
                    return false;
                }
            }
            if (axis < 0 || tMin <= 0f)
            {
                return false;
            }
            Vector3 localNormal = Vector3.zero;
            localNormal[axis] = d[axis] > 0f ? -1f : 1f;
            normal = transform.TransformDirection(localNormal);
            distance = tMin;
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] float m_Height = 2f;
        [SerializeField] int m_Direction = 1;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }
        public int direction { get { return m_Direction; } set { m_Direction = value; } }

        internal override Vector3 WorldCenter { get { return transform.TransformPoint(m_Center); } }

        internal override float BoundRadius
        {
            get
            {
                Segment(out Vector3 a, out Vector3 b, out float radius);
                return (b - a).magnitude * 0.5f + radius;
            }
        }

        // The segment between the centres of the two end spheres, and the world radius.
        void Segment(out Vector3 a, out Vector3 b, out float radius)
        {
            Vector3 s = transform.lossyScale;
            Vector3 axis = Vector3.zero;
            axis[m_Direction] = 1f;
            float axisScale = Math.Abs(s[m_Direction]);
            radius = m_Radius * MaxAbs(s[(m_Direction + 1) % 3], s[(m_Direction + 2) % 3]);
            float half = Math.Max(m_Height * axisScale * 0.5f - radius, 0f);
            Vector3 worldAxis = transform.TransformDirection(axis);
            Vector3 c = WorldCenter;
            a = c - worldAxis * half;
            b = c + worldAxis * half;
        }

        static Vector3 OnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float len = ab.sqrMagnitude;
            float t = len > 0f ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / len) : 0f;
            return a + ab * t;
        }

        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Segment(out Vector3 a, out Vector3 b, out float r);
            Vector3 s = OnSegment(a, b, p);
            Vector3 d = p - s;
            return d.magnitude <= r ? p : s + d.normalized * r;
        }

        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            Segment(out Vector3 a, out Vector3 b, out float r);
            distance = float.PositiveInfinity;
            normal = Vector3.zero;
            if ((ClosestPoint(ray.origin) - ray.origin).sqrMagnitude < 1e-12f)
            {
                return false;
            }
            if (RaySphere(ray, a, r, out float ta))
            {
                distance = ta;
            }
            if (RaySphere(ray, b, r, out float tb) && tb < distance)
            {
                distance = tb;
            }
            // The side: the ray against the infinite cylinder, kept where it lies between the ends.
            Vector3 axis = (b - a).normalized;
            if (axis.sqrMagnitude > 0f)
            {
                Vector3 oc = ray.origin - a;
                Vector3 dPerp = ray.direction - axis * Vector3.Dot(ray.direction, axis);
                Vector3 oPerp = oc - axis * Vector3.Dot(oc, axis);
                float qa = dPerp.sqrMagnitude;
                float qb = 2f * Vector3.Dot(dPerp, oPerp);
                float qc = oPerp.sqrMagnitude - r * r;
                float disc = qb * qb - 4f * qa * qc;
                if (qa > 1e-12f && disc >= 0f)
                {
                    float t = (-qb - (float)Math.Sqrt(disc)) / (2f * qa);
                    float along = Vector3.Dot(ray.GetPoint(t) - a, axis);
                    if (t > 0f && along >= 0f && along <= (b - a).magnitude && t < distance)
                    {
                        distance = t;
                    }
                }
            }
            if (float.IsPositiveInfinity(distance))
            {
                return false;
            }
            Vector3 point = ray.GetPoint(distance);
            normal = (point - OnSegment(a, b, point)).normalized;
            return true;
        }
    }

    public static class Physics
    {
        // Every layer but "Ignore Raycast" (2), as in Unity.
        public const int DefaultRaycastLayers = ~4;

        static readonly HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (ray.direction.sqrMagnitude == 0f)
            {
                return hits.ToArray();
            }
            foreach (Collider collider in Engine.s_colliders.ToArray())
            {
                if (!collider.Active || (layerMask & (1 << collider.gameObject.layer)) == 0)
                {
                    continue;
                }
                if (collider.Intersect(ray, out float distance, out Vector3 normal) && distance <= maxDistance)
                {
                    hits.Add(new RaycastHit { m_collider = collider, point = ray.GetPoint(distance), normal = normal, distance = distance });
                }
            }
            return hits.ToArray();
        }

        // Alternating closest points converge on the closest pair of two convex shapes.
        static bool Overlap(Collider a, Collider b, out Vector3 contact)
        {
            Vector3 p = a.WorldCenter;
            Vector3 q = p;
            for (int i = 0; i < 12; i++)
            {
                q = b.ClosestPoint(p);
                Vector3 next = a.ClosestPoint(q);
                if ((next - q).sqrMagnitude < 1e-8f)
                {
                    contact = q;
                    return true;
                }
                if ((next - p).sqrMagnitude < 1e-12f)
                {
                    break;
                }
                p = next;
            }
            contact = q;
            return (p - q).sqrMagnitude < 1e-6f;
        }

        // One physics step per frame: bodies move, then the pairs that start to touch get their messages.
        internal static void Step(float dt)
        {
            foreach (Rigidbody body in Engine.s_rigidbodies.ToArray())
            {
                if (!body.m_destroyed && Engine.CanRun(body.gameObject))
                {
                    body.Step(dt);
                }
            }

            List<(Collider collider, Rigidbody body, Vector3 center, float radius)> shapes = new List<(Collider, Rigidbody, Vector3, float)>();
            foreach (Collider collider in Engine.s_colliders)
            {
                if (collider.Active)
                {
                    shapes.Add((collider, collider.attachedRigidbody, collider.WorldCenter, collider.BoundRadius));
                }
            }
            HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
            List<(Collider, Collider, Vector3)> entered = new List<(Collider, Collider, Vector3)>();
            for (int i = 0; i < shapes.Count; i++)
            {
                for (int j = i + 1; j < shapes.Count; j++)
                {
                    Collider a = shapes[i].collider;
                    Collider b = shapes[j].collider;
                    Rigidbody ra = shapes[i].body;
                    Rigidbody rb = shapes[j].body;
                    bool trigger = a.isTrigger || b.isTrigger;
                    // Triggers need a body on either side; collisions a moving (non-kinematic) body.
                    bool counts = trigger ? (ra != null || rb != null) : ((ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic));
                    if (!counts || (ra != null && ra == rb))
                    {
                        continue;
                    }
                    float reach = shapes[i].radius + shapes[j].radius;
                    if ((shapes[i].center - shapes[j].center).sqrMagnitude > reach * reach || !Overlap(a, b, out Vector3 contact))
                    {
                        continue;
                    }
                    touching.Add((a, b));
                    if (!s_touching.Contains((a, b)))
                    {
                        entered.Add((a, b, contact));
                    }
                }
            }
            // Only the pairs touching in this step are kept, so a pair that separates and touches
            // again gets a second Enter message.
            s_touching.Clear();
            s_touching.UnionWith(touching);

            // Only the Enter messages are sent; unlike Unity, no OnTriggerStay/OnTriggerExit or
            // OnCollisionStay/OnCollisionExit message is sent while a pair keeps touching or when
            // it stops.
            foreach ((Collider a, Collider b, Vector3 contact) in entered)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    SendContact(a, "OnTriggerEnter", b);
                    SendContact(b, "OnTriggerEnter", a);
                }
                else
                {
                    // Both sides get one shared contact point, the point where the overlap search
                    // stopped; Unity may report several contact points for one collision.
                    ContactPoint[] contacts = { new ContactPoint { point = contact } };
                    SendContact(a, "OnCollisionEnter", new Collision { m_collider = b, m_contacts = contacts });
                    SendContact(b, "OnCollisionEnter", new Collision { m_collider = a, m_contacts = contacts });
                }
            }
        }

        // Sent to the scripts on the collider's object and, if elsewhere, on its rigidbody's object.
        static void SendContact(Collider self, string message, object argument)
        {
            List<GameObject> targets = new List<GameObject> { self.gameObject };
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject)
            {
                targets.Add(body.gameObject);
            }
            foreach (GameObject target in targets)
            {
                foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
                {
                    if (behaviour.m_enableSent && !behaviour.m_destroyed)
                    {
                        Messages.Send(behaviour, message, argument);
                    }
                }
            }
        }

        internal static void Reset()
        {
            s_touching.Clear();
        }
    }
}
