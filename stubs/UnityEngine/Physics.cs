// Stand-in for Unity's physics engine (Collider, Collision, Rigidbody, Physics, RaycastHit, Ray, Plane,
// LayerMask). Physics is an engine part: a plain stand-in with only what a job needs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112,
        FreezeAll = 126
    }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    /// <summary>A collider is a box: the object's transform (position, rotation, scale) around a unit cube.</summary>
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>The Rigidbody this collider moves with: the nearest one on its object or a parent.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        public Bounds bounds
        {
            get
            {
                Vector3 c = transform.TransformPoint(LocalCenter), half = LocalSize * 0.5f, scale = transform.lossyScale;
                Quaternion rot = transform.rotation;
                Vector3 extents = Vector3.zero;
                foreach (Vector3 axis in new[] { Vector3.right * half.x * scale.x, Vector3.up * half.y * scale.y, Vector3.forward * half.z * scale.z })
                {
                    Vector3 w = rot * axis;
                    extents += new Vector3(Math.Abs(w.x), Math.Abs(w.y), Math.Abs(w.z));
                }
                return new Bounds(c, extents * 2f);
            }
        }

        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }

        /// <summary>Where the ray first meets the collider's bounds, within maxDistance.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float distance;
            if (!bounds.IntersectRay(ray, out distance) || distance > maxDistance) return false;
            hitInfo = new RaycastHit { point = ray.GetPoint(distance), distance = distance, collider = this };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }

    /// <summary>An axis-aligned box in world space.</summary>
    public struct Bounds
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public bool Contains(Vector3 point)
        {
            Vector3 a = min, b = max;
            return point.x >= a.x && point.x <= b.x && point.y >= a.y && point.y <= b.y && point.z >= a.z && point.z <= b.z;
        }

        public bool Intersects(Bounds other)
        {
            Vector3 a = min, b = max, oa = other.min, ob = other.max;
            return a.x <= ob.x && b.x >= oa.x && a.y <= ob.y && b.y >= oa.y && a.z <= ob.z && b.z >= oa.z;
        }

        /// <summary>Slab test: the distance along the ray to where it enters the box (0 when it starts inside).</summary>
        public bool IntersectRay(Ray ray, out float distance)
        {
            Vector3 lo = min, hi = max, o = ray.origin, d = ray.direction;
            float tMin = 0f, tMax = float.MaxValue;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, los = { lo.x, lo.y, lo.z }, his = { hi.x, hi.y, hi.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1E-06f)
                {
                    if (os[i] < los[i] || os[i] > his[i]) { distance = 0f; return false; }
                    continue;
                }
                float t1 = (los[i] - os[i]) / ds[i], t2 = (his[i] - os[i]) / ds[i];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                tMin = Math.Max(tMin, t1);
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) { distance = 0f; return false; }
            }
            distance = tMin;
            return true;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
        public Vector3 impulse { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
    }

    /// <summary>A body moved by its velocity (and gravity) at each physics step; forces and impulses change its
    /// velocity by their size over its mass.</summary>
    public class Rigidbody : Component
    {
        public float mass = 1f;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float angularDrag = 0.05f;
        public float maxAngularVelocity = 7f;
        public bool isKinematic;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }

        public void AddForce(Vector3 force, ForceMode mode) { velocity += Change(force, mode); }
        public void AddTorque(Vector3 torque, ForceMode mode) { angularVelocity += Change(torque, mode); }

        Vector3 Change(Vector3 amount, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.VelocityChange: return amount;
                case ForceMode.Acceleration: return amount * Time.fixedDeltaTime;
                case ForceMode.Impulse: return amount / mass;
                default: return amount * Time.fixedDeltaTime / mass;
            }
        }

        public void MovePosition(Vector3 position) { transform.position = position; }

        public void Sleep()
        {
            velocity = Vector3.zero;
            angularVelocity = Vector3.zero;
        }

        /// <summary>One physics step: gravity, then the move by the velocity and the turn by the angular velocity.</summary>
        internal void Step(float dt)
        {
            if (isKinematic) return;
            if (useGravity) velocity += Physics.gravity * dt;
            transform.position += velocity * dt;

            if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) angularVelocity.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) angularVelocity.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) angularVelocity.z = 0f;
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
            float speed = angularVelocity.magnitude;
            if (speed > 1E-06f)
                transform.rotation = Quaternion.AngleAxis(speed * Mathf.Rad2Deg * dt, angularVelocity / speed) * transform.rotation;
            angularVelocity *= Math.Max(0f, 1f - dt * angularDrag);
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct Ray
    {
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 GetPoint(float distance) { return origin + direction.normalized * distance; }
    }

    public struct Plane
    {
        Vector3 m_normal;
        float m_distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_normal = inNormal.normalized;
            m_distance = -Vector3.Dot(m_normal, inPoint);
        }

        /// <summary>Where the ray meets the plane; false when it is parallel or the plane is behind it.</summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction.normalized, m_normal);
            float distance = -Vector3.Dot(ray.origin, m_normal) - m_distance;
            if (Math.Abs(along) < 1E-06f)
            {
                enter = 0f;
                return false;
            }
            enter = distance / along;
            return enter > 0f;
        }
    }

    public struct LayerMask
    {
        static readonly string[] s_layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public int value;

        public static int NameToLayer(string layerName) { return Array.IndexOf(s_layers, layerName); }

        public static implicit operator int(LayerMask mask) { return mask.value; }
    }

    /// <summary>The physics world: the enabled colliders of the active objects in the loaded scenes. A step (after
    /// FixedUpdate) moves the bodies, pushes a body out of the solid colliders without a body it runs into, and sends
    /// OnCollisionEnter/OnTriggerEnter/OnTriggerExit when two boxes, one of them moving with a body, start or stop
    /// touching. Rays are tested against the boxes.</summary>
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        static readonly HashSet<KeyValuePair<Collider, Collider>> s_touching = new HashSet<KeyValuePair<Collider, Collider>>();

        static List<Collider> Colliders()
        {
            var found = new List<Collider>();
            foreach (GameObject go in SceneManager.ActiveSceneObjects())
                foreach (Component c in go.m_components)
                    if (c is Collider col && col.enabled && !col.m_destroyed) found.Add(col);
            return found;
        }

        static List<Collider> s_castColliders;
        static int s_castFrame = -1;
        static float s_castFixedTime = -1f;

        /// <summary>The colliders rays are tested against, gathered once per frame and physics step.</summary>
        static List<Collider> CastColliders()
        {
            if (s_castColliders == null || s_castFrame != Time.frameCount || s_castFixedTime != Time.s_fixedTime)
            {
                s_castColliders = Colliders();
                s_castFrame = Time.frameCount;
                s_castFixedTime = Time.s_fixedTime;
            }
            return s_castColliders;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);
        }

        /// <summary>The nearest box (grown by the radius) on the ray whose layer is in the mask; a box the ray starts inside
        /// is not hit.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            bool found = false;
            foreach (Collider col in CastColliders())
            {
                if (col.m_destroyed || !col.enabled || !col.gameObject.activeInHierarchy) continue;
                if ((layerMask & (1 << col.gameObject.layer)) == 0) continue;
                Bounds b = col.bounds;
                b.size += Vector3.one * radius * 2f;
                if (b.Contains(origin)) continue;
                float distance;
                Vector3 normal;
                if (!RayBox(origin, dir, b, out distance, out normal) || distance > maxDistance) continue;
                if (found && distance >= hitInfo.distance) continue;
                hitInfo = new RaycastHit { point = origin + dir * distance, normal = normal, distance = distance, collider = col };
                found = true;
            }
            return found;
        }

        static bool RayBox(Vector3 origin, Vector3 dir, Bounds b, out float distance, out Vector3 normal)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            normal = Vector3.zero;
            distance = 0f;
            Vector3 min = b.min, max = b.max;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = origin[axis], d = dir[axis];
                if (Math.Abs(d) < 1E-08f)
                {
                    if (o < min[axis] || o > max[axis]) return false;
                    continue;
                }
                float t1 = (min[axis] - o) / d, t2 = (max[axis] - o) / d;
                float enter = Math.Min(t1, t2), exit = Math.Max(t1, t2);
                if (enter > near)
                {
                    near = enter;
                    normal = Vector3.zero;
                    normal[axis] = d > 0 ? -1f : 1f;
                }
                far = Math.Min(far, exit);
                if (near > far || far < 0f) return false;
            }
            distance = near;
            return near >= 0f;
        }

        /// <summary>One physics step, run by EngineLoop after FixedUpdate.</summary>
        internal static void Simulate(float dt)
        {
            List<Collider> colliders = Colliders();
            var bodies = new List<Rigidbody>();
            foreach (GameObject go in SceneManager.ActiveSceneObjects())
                foreach (Component c in go.m_components)
                    if (c is Rigidbody rb && !rb.m_destroyed) bodies.Add(rb);
            foreach (Rigidbody rb in bodies) rb.Step(dt);

            var bodyOf = new Dictionary<Collider, Rigidbody>();
            foreach (Collider col in colliders) bodyOf[col] = col.attachedRigidbody;

            var touching = new HashSet<KeyValuePair<Collider, Collider>>();
            var began = new List<KeyValuePair<Collider, Collider>>();
            var boundsOf = new Dictionary<Collider, Bounds>();
            foreach (Collider col in colliders) boundsOf[col] = col.bounds;
            // each pair with at least one collider moving with a body, once
            var moving = new List<int>();
            for (int i = 0; i < colliders.Count; i++)
                if (bodyOf[colliders[i]] != null) moving.Add(i);
            foreach (int m in moving)
            {
                for (int k = 0; k < colliders.Count; k++)
                {
                    if (k == m || (k < m && bodyOf[colliders[k]] != null)) continue;
                    Collider a = colliders[Math.Min(m, k)], b = colliders[Math.Max(m, k)];
                    Rigidbody ra = bodyOf[a], rb = bodyOf[b];
                    if ((ra == null && rb == null) || ra == rb) continue;
                    Bounds ba = boundsOf[a], bb = boundsOf[b];
                    if (!ba.Intersects(bb)) continue;
                    if (ra != null && !ra.isKinematic) ba = a.bounds;
                    if (rb != null && !rb.isKinematic) bb = b.bounds;
                    if (!ba.Intersects(bb)) continue;
                    var pair = new KeyValuePair<Collider, Collider>(a, b);
                    touching.Add(pair);
                    if (!a.isTrigger && !b.isTrigger)
                    {
                        if (rb == null) PushOut(ra, ba, bb, dt);
                        else if (ra == null) PushOut(rb, bb, ba, dt);
                    }
                    if (!s_touching.Contains(pair)) began.Add(pair);
                }
            }

            foreach (KeyValuePair<Collider, Collider> pair in began)
            {
                Collider a = pair.Key, b = pair.Value;
                if (a.isTrigger || b.isTrigger)
                {
                    SendTo(a, bodyOf[a], "OnTriggerEnter", b);
                    SendTo(b, bodyOf[b], "OnTriggerEnter", a);
                }
                else
                {
                    SendTo(a, bodyOf[a], "OnCollisionEnter", Contact(a, bodyOf[a], b, bodyOf[b]));
                    SendTo(b, bodyOf[b], "OnCollisionEnter", Contact(b, bodyOf[b], a, bodyOf[a]));
                }
            }
            foreach (KeyValuePair<Collider, Collider> pair in s_touching)
            {
                if (touching.Contains(pair) || !(pair.Key.isTrigger || pair.Value.isTrigger)) continue;
                if (Object.IsNull(pair.Key) || Object.IsNull(pair.Value)) continue;
                SendTo(pair.Key, pair.Key.attachedRigidbody, "OnTriggerExit", pair.Value);
                SendTo(pair.Value, pair.Value.attachedRigidbody, "OnTriggerExit", pair.Key);
            }
            s_touching.Clear();
            s_touching.UnionWith(touching);
        }

        /// <summary>Moves the body out of the solid box along the axis of least overlap, stops its motion into it, and
        /// slows its sliding along it (friction).</summary>
        static void PushOut(Rigidbody body, Bounds moving, Bounds solid, float dt)
        {
            if (body.isKinematic) return;
            Vector3 normal;
            float depth = Penetration(moving, solid, out normal);
            body.transform.position += normal * depth;
            float into = Vector3.Dot(body.velocity, normal);
            if (into < 0f) body.velocity -= normal * into;
            Vector3 sliding = body.velocity - normal * Vector3.Dot(body.velocity, normal);
            float slowing = Friction * gravity.magnitude * dt;
            body.velocity -= sliding.magnitude <= slowing ? sliding : sliding.normalized * slowing;
        }

        const float Friction = 0.6f;

        /// <summary>How deep box a is in box b, and the direction that takes a out of b.</summary>
        static float Penetration(Bounds a, Bounds b, out Vector3 normal)
        {
            float best = float.PositiveInfinity;
            normal = Vector3.up;
            for (int axis = 0; axis < 3; axis++)
            {
                float up = b.max[axis] - a.min[axis], down = a.max[axis] - b.min[axis];
                if (up < best)
                {
                    best = up;
                    normal = Vector3.zero;
                    normal[axis] = 1f;
                }
                if (down < best)
                {
                    best = down;
                    normal = Vector3.zero;
                    normal[axis] = -1f;
                }
            }
            return best;
        }

        static Collision Contact(Collider self, Rigidbody selfBody, Collider other, Rigidbody otherBody)
        {
            Vector3 normal;
            Bounds a = self.bounds, b = other.bounds;
            Penetration(a, b, out normal);
            Vector3 min = Vector3.Max(a.min, b.min), max = Vector3.Min(a.max, b.max);
            Vector3 relative = (selfBody != null ? selfBody.velocity : Vector3.zero) - (otherBody != null ? otherBody.velocity : Vector3.zero);
            return new Collision
            {
                collider = other,
                contacts = new[] { new ContactPoint { point = (min + max) * 0.5f, normal = normal } },
                relativeVelocity = relative,
                impulse = normal * Math.Abs(Vector3.Dot(relative, normal))
            };
        }

        /// <summary>The message goes to the scripts of the collider's object and of its body's object, as in Unity
        /// (disabled scripts too).</summary>
        static void SendTo(Collider col, Rigidbody body, string message, object arg)
        {
            if (Object.IsNull(col)) return;
            var targets = new List<GameObject> { col.gameObject };
            if (body != null && body.gameObject != col.gameObject) targets.Add(body.gameObject);
            foreach (GameObject go in targets)
                foreach (Component c in go.m_components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed && go.activeInHierarchy) EngineLoop.Send(mb, message, arg);
        }
    }
}
