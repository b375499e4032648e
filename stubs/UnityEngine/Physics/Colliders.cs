// Stand-in for UnityEngine (physics): colliders. Each gives its world bounds from its transform; the
// terrain collider answers from the terrain's heights; the wheel collider keeps what is set on it and
// finds the ground with a short ray down.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        internal static readonly List<Collider> All = new List<Collider>();
        public Collider() { All.Add(this); Physics.s_Dirty = true; }

        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;
        public bool enabled { get => m_Enabled; set { if (value && !m_Enabled) Physics.s_Dirty = true; m_Enabled = value; } }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        public Bounds bounds => WorldBounds();
        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);

        internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);
        // Takes part in physics: enabled, not destroyed, on an active object of a loaded scene.
        internal bool Live => !m_Destroyed && m_Enabled && gameObject.IsLive && gameObject.activeInHierarchy;

        internal static Vector3 LossyScale(Transform t)
        {
            Vector3 s = Vector3.one;
            for (; t != null; t = t.parent) s = Vector3.Scale(s, t.localScale);
            return s;
        }
        // World bounds of a box of local center and size under transform t.
        internal static Bounds BoxBounds(Transform t, Vector3 center, Vector3 size)
        {
            Quaternion r = t.rotation;
            Vector3 e = Vector3.Scale(size * 0.5f, LossyScale(t));
            Vector3 ax = r * new Vector3(e.x, 0f, 0f), ay = r * new Vector3(0f, e.y, 0f), az = r * new Vector3(0f, 0f, e.z);
            Vector3 ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(t.TransformPoint(center), ext * 2f);
        }
        internal static float MaxAbs(Vector3 v) => Mathf.Max(Math.Abs(v.x), Mathf.Max(Math.Abs(v.y), Math.Abs(v.z)));
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }
        internal override Bounds WorldBounds() => BoxBounds(transform, m_Center, m_Size);
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        internal override Bounds WorldBounds()
        {
            float r = m_Radius * MaxAbs(LossyScale(transform));
            return new Bounds(transform.TransformPoint(m_Center), new Vector3(r, r, r) * 2f);
        }
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] float m_Height = 2f;
        [SerializeField] int m_Direction = 1;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public float height { get => m_Height; set => m_Height = value; }
        public int direction { get => m_Direction; set => m_Direction = value; }
        internal override Bounds WorldBounds()
        {
            Vector3 s = LossyScale(transform);
            float along = Math.Abs(s[m_Direction]);
            float r = m_Radius * Mathf.Max(Math.Abs(s[(m_Direction + 1) % 3]), Math.Abs(s[(m_Direction + 2) % 3]));
            Vector3 axis = Vector3.zero;
            axis[m_Direction] = 1f;
            Vector3 half = transform.rotation * axis * Mathf.Max(0f, m_Height * along * 0.5f - r);
            Vector3 c = transform.TransformPoint(m_Center);
            var b = new Bounds(c + half, new Vector3(r, r, r) * 2f);
            b.Encapsulate(new Bounds(c - half, new Vector3(r, r, r) * 2f));
            return b;
        }
    }

    public class MeshCollider : Collider
    {
        [SerializeField] Mesh m_SharedMesh;
        [SerializeField] bool m_Convex;
        public Mesh sharedMesh { get => m_SharedMesh; set => m_SharedMesh = value; }
        public bool convex { get => m_Convex; set => m_Convex = value; }
        internal override Bounds WorldBounds() =>
            m_SharedMesh == null ? base.WorldBounds() : BoxBounds(transform, m_SharedMesh.bounds.center, m_SharedMesh.bounds.size);
    }

    public class TerrainCollider : Collider
    {
        [SerializeField] TerrainData m_TerrainData;
        public TerrainData terrainData { get => m_TerrainData; set => m_TerrainData = value; }
        internal override Bounds WorldBounds() =>
            m_TerrainData == null ? base.WorldBounds() : new Bounds(transform.position + m_TerrainData.size * 0.5f, m_TerrainData.size);

        // World height of the surface at (x, z); false off the terrain.
        internal bool HeightAt(float x, float z, out float height)
        {
            height = 0f;
            if (m_TerrainData == null) return false;
            Vector3 p = transform.position, size = m_TerrainData.size;
            float u = (x - p.x) / size.x, v = (z - p.z) / size.z;
            if (u < 0f || u > 1f || v < 0f || v > 1f) return false;
            height = p.y + m_TerrainData.GetInterpolatedHeight(u, v);
            return true;
        }
        internal Vector3 NormalAt(float x, float z)
        {
            Vector3 p = transform.position, size = m_TerrainData.size;
            return m_TerrainData.GetInterpolatedNormal((x - p.x) / size.x, (z - p.z) / size.z);
        }
        // Marches the ray over the surface and refines the first crossing from above.
        internal bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            if (m_TerrainData == null) return false;
            Bounds b = WorldBounds();
            b.Expand(new Vector3(0f, 0.02f, 0f));
            if (!b.IntersectRay(ray, out float enter) || enter > maxDistance) return false;
            Vector3 size = m_TerrainData.size;
            int res = Mathf.Max(2, m_TerrainData.heightmapResolution);
            // The march steps about half a heightmap cell, at least 0.05, and each crossing is
            // refined by 12 halvings, so a rise shorter than a step along the ray can be missed
            // and the hit point is approximate, unlike Unity, whose terrain collider intersects
            // the height field's triangles.
            float step = Mathf.Max(0.05f, 0.5f * Mathf.Min(size.x, size.z) / (res - 1));
            float end = Mathf.Min(maxDistance, enter + b.size.magnitude);
            float prevT = enter;
            bool prevAbove = Above(ray.GetPoint(prevT), out _);
            for (float t = enter + step; prevT < end; t += step)
            {
                if (t > end) t = end;
                bool above = Above(ray.GetPoint(t), out bool on);
                if (on && !above && prevAbove)
                {
                    float lo = prevT, hi = t;
                    for (int i = 0; i < 12; i++) { float mid = 0.5f * (lo + hi); if (Above(ray.GetPoint(mid), out _)) lo = mid; else hi = mid; }
                    Vector3 point = ray.GetPoint(hi);
                    HeightAt(point.x, point.z, out point.y);
                    hit = new RaycastHit { point = point, normal = NormalAt(point.x, point.z), distance = hi, m_Collider = this };
                    return true;
                }
                prevAbove = above || !on;
                prevT = t;
            }
            return false;
        }
        bool Above(Vector3 p, out bool onTerrain)
        {
            onTerrain = HeightAt(p.x, p.z, out float h);
            return !onTerrain || p.y > h;
        }
    }

    public struct WheelHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float force;
        internal Collider m_Collider;
        public Collider collider { get => m_Collider; set => m_Collider = value; }
    }

    public class WheelCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] float m_SuspensionDistance = 0.3f;
        [SerializeField] float m_Mass = 20f;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public float suspensionDistance { get => m_SuspensionDistance; set => m_SuspensionDistance = value; }
        public float mass { get => m_Mass; set => m_Mass = value; }
        /// <summary>
        /// Motor and brake torque are only stored in this stub, and nothing turns them into forces
        /// on the body, unlike Unity, where they drive and brake the wheel.
        /// </summary>
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }
        public float steerAngle { get; set; }
        public float rpm { get { Ground(); return m_Rpm; } }
        public bool isGrounded => Ground();
        // The body's mass shared by its wheels.
        public float sprungMass { get { Ground(); return m_SprungMass; } }

        public bool GetGroundHit(out WheelHit hit)
        {
            bool grounded = Ground();
            hit = grounded ? m_Hit : default;
            return grounded;
        }
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            // The pose is always the hub at the wheel's center, turned only by the steer angle,
            // unlike Unity, which moves it along the suspension to the ground and turns it by the
            // wheel's spin.
            pos = transform.TransformPoint(m_Center);
            quat = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f);
        }

        internal override Bounds WorldBounds()
        {
            float r = m_Radius * MaxAbs(LossyScale(transform));
            return new Bounds(transform.TransformPoint(m_Center), new Vector3(r, r, r) * 2f);
        }

        [NonSerialized] int m_GroundStep = -1;
        [NonSerialized] bool m_Grounded;
        [NonSerialized] float m_Rpm;
        [NonSerialized] WheelHit m_Hit;
        [NonSerialized] float m_SprungMass;
        // Ground contact, found once per physics step: a ray down the suspension, skipping the own body.
        bool Ground()
        {
            if (m_GroundStep == Physics.s_Steps) return m_Grounded;
            m_GroundStep = Physics.s_Steps;
            m_Grounded = false;
            var rb = attachedRigidbody;
            int n = 0;
            if (rb != null) foreach (var w in rb.GetComponentsInChildren<WheelCollider>()) if (w.enabled && w.attachedRigidbody == rb) n++;
            // The body's mass is split evenly over its enabled wheels whatever their positions,
            // unlike Unity, which spreads the sprung mass according to where the wheels sit around
            // the center of mass.
            m_SprungMass = n > 0 ? rb.mass / n : 0f;
            if (!Live) return false;
            Vector3 origin = transform.TransformPoint(m_Center), down = -transform.up;
            if (Physics.Cast(new Ray(origin, down), 0f, m_Radius + m_SuspensionDistance, Physics.DefaultRaycastLayers,
                false, rb, out RaycastHit rh))
            {
                m_Grounded = true;
                // The contact force is fixed at the wheel's share of the body's weight in this
                // stub, unlike Unity, where it is the suspension force and changes with
                // compression and damping.
                m_Hit = new WheelHit { point = rh.point, normal = rh.normal, m_Collider = rh.collider, force = m_SprungMass * -Physics.gravity.y };
                if (rb != null)
                {
                    Vector3 forward = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f) * Vector3.forward;
                    // The rpm comes from the body's velocity at the hub along the wheel's heading,
                    // as if rolling without slip, and it keeps its last value while airborne,
                    // unlike Unity, which simulates the wheel's own spin under torque and
                    // friction.
                    m_Rpm = Vector3.Dot(rb.GetPointVelocity(origin), forward) / (2f * Mathf.PI * m_Radius) * 60f;
                }
            }
            return m_Grounded;
        }
    }
}
