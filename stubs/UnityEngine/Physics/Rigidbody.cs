// Stand-in for UnityEngine (physics): Rigidbody — keeps its state; forces change its velocities by
// ForceMode at the next physics step, where Physics.Simulate moves it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        internal static readonly List<Rigidbody> All = new List<Rigidbody>();
        public Rigidbody() { All.Add(this); }

        [SerializeField] float m_Mass = 1f;
        [SerializeField] float m_Drag;
        [SerializeField] float m_AngularDrag = 0.05f;
        [SerializeField] bool m_UseGravity = true;
        [SerializeField] bool m_IsKinematic;
        [SerializeField] bool m_FreezeRotation;
        [SerializeField] Vector3 m_CenterOfMass;
        [SerializeField] float m_MaxAngularVelocity = 7f;
        [SerializeField] float m_SleepThreshold = 0.005f;
        [NonSerialized] Vector3 m_Velocity, m_AngularVelocity;
        // Accumulated until the next step: velocity change, and acceleration (both linear and angular).
        [NonSerialized] internal Vector3 m_DeltaV, m_Accel, m_DeltaW, m_AngAccel;
        [NonSerialized] internal bool m_Sleeping;

        public float mass { get => m_Mass; set => m_Mass = Mathf.Max(value, 1E-07f); }
        public float drag { get => m_Drag; set => m_Drag = value; }
        public float angularDrag { get => m_AngularDrag; set => m_AngularDrag = value; }
        public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        public bool freezeRotation { get => m_FreezeRotation; set => m_FreezeRotation = value; }
        public float maxAngularVelocity { get => m_MaxAngularVelocity; set => m_MaxAngularVelocity = value; }
        public float sleepThreshold { get => m_SleepThreshold; set => m_SleepThreshold = value; }
        public Vector3 centerOfMass { get => m_CenterOfMass; set => m_CenterOfMass = value; }
        public Vector3 worldCenterOfMass => transform.position + transform.rotation * m_CenterOfMass;
        public Vector3 velocity { get => m_Velocity; set { m_Velocity = value; WakeUp(); } }
        public Vector3 angularVelocity { get => m_AngularVelocity; set { m_AngularVelocity = value; WakeUp(); } }
        /// <summary>
        /// In this stub, setting position or rotation moves the transform at once; Unity applies it
        /// to the body and updates the transform after the next physics step.
        /// </summary>
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public bool IsSleeping() => m_Sleeping;
        public void Sleep() { m_Sleeping = true; m_Velocity = m_AngularVelocity = Vector3.zero; }
        public void WakeUp() { m_Sleeping = false; }
        /// <summary>
        /// The transform is moved immediately; in Unity, a kinematic body moved this way travels to
        /// the position during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: m_Accel += force / m_Mass; break;
                case ForceMode.Acceleration: m_Accel += force; break;
                case ForceMode.Impulse: m_DeltaV += force / m_Mass; break;
                default: m_DeltaV += force; break;
            }
            WakeUp();
        }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(force), mode);

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            // Force and Impulse are divided by the inertia tensor, taken in the body's own axes.
            if (mode == ForceMode.Force || mode == ForceMode.Impulse)
            {
                Quaternion r = transform.rotation;
                Vector3 local = Quaternion.Inverse(r) * torque, inertia = InertiaTensor();
                torque = r * new Vector3(local.x / inertia.x, local.y / inertia.y, local.z / inertia.z);
            }
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) m_AngAccel += torque;
            else m_DeltaW += torque;
            WakeUp();
        }
        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddTorque(new Vector3(x, y, z), mode);
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(torque), mode);

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 target = ClosestPointOnBounds(explosionPosition);
            float distance = Vector3.Distance(target, explosionPosition);
            if (explosionRadius > 0f && distance > explosionRadius) return;
            float scale = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            Vector3 direction = (target - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
            if (direction == Vector3.zero) direction = Vector3.up;
            AddForceAtPosition(direction * explosionForce * scale, target, mode);
        }

        public Vector3 GetPointVelocity(Vector3 worldPoint) => m_Velocity + Vector3.Cross(m_AngularVelocity, worldPoint - worldCenterOfMass);

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            bool any = false;
            Bounds all = default;
            foreach (var c in Colliders())
            {
                if (!any) all = c.bounds; else all.Encapsulate(c.bounds);
                any = true;
            }
            return any ? all.ClosestPoint(position) : transform.position;
        }

        // The enabled colliders this body carries (on it and on children without their own body).
        internal List<Collider> Colliders()
        {
            var list = new List<Collider>();
            foreach (var c in GetComponentsInChildren<Collider>())
                if (c.enabled && c.attachedRigidbody == this) list.Add(c);
            return list;
        }

        // Inertia of a solid box of the colliders' local extent (a 1 m cube without colliders).
        Vector3 InertiaTensor()
        {
            Vector3 s = Vector3.one;
            var cols = Colliders();
            if (cols.Count > 0)
            {
                Bounds b = cols[0].bounds;
                foreach (var c in cols) b.Encapsulate(c.bounds);
                s = Vector3.Max(b.size, new Vector3(0.01f, 0.01f, 0.01f));
            }
            float k = m_Mass / 12f;
            return new Vector3(k * (s.y * s.y + s.z * s.z), k * (s.x * s.x + s.z * s.z), k * (s.x * s.x + s.y * s.y));
        }

        // One physics step: velocities from the accumulated changes, gravity and drag, then the move.
        internal bool Integrate(float dt)
        {
            Vector3 dv = m_DeltaV + m_Accel * dt, dw = m_DeltaW + m_AngAccel * dt;
            m_DeltaV = m_Accel = m_DeltaW = m_AngAccel = Vector3.zero;
            if (m_IsKinematic || (m_Sleeping && dv == Vector3.zero && dw == Vector3.zero)) return false;
            m_Sleeping = false;
            m_Velocity += dv;
            if (m_UseGravity) m_Velocity += Physics.gravity * dt;
            m_AngularVelocity += dw;
            m_Velocity *= 1f / (1f + m_Drag * dt);
            m_AngularVelocity *= 1f / (1f + m_AngularDrag * dt);
            if (m_AngularVelocity.magnitude > m_MaxAngularVelocity) m_AngularVelocity = m_AngularVelocity.normalized * m_MaxAngularVelocity;
            if (m_FreezeRotation) m_AngularVelocity = Vector3.zero;

            Transform t = transform;
            Vector3 com = worldCenterOfMass + m_Velocity * dt;
            Quaternion turn = Quaternion.AngleAxis(m_AngularVelocity.magnitude * dt * Mathf.Rad2Deg, m_AngularVelocity);
            Quaternion rot = turn * t.rotation;
            t.rotation = rot;
            t.position = com - rot * m_CenterOfMass;
            return true;
        }

        internal void SleepIfStill(bool supported)
        {
            if ((supported || !m_UseGravity) && 0.5f * (m_Velocity.sqrMagnitude + m_AngularVelocity.sqrMagnitude) < m_SleepThreshold)
                Sleep();
        }
    }
}
