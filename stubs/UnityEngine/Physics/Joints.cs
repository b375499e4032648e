// Stand-in for UnityEngine (physics): joints keep what is set on them. A body with a joint is held
// by it (the physics step does not move it on its own), and a hinge's motor turns it about the axis.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct JointMotor
    {
        [SerializeField] float m_TargetVelocity, m_Force;
        [SerializeField] bool m_FreeSpin;
        public float targetVelocity { get => m_TargetVelocity; set => m_TargetVelocity = value; }
        public float force { get => m_Force; set => m_Force = value; }
        public bool freeSpin { get => m_FreeSpin; set => m_FreeSpin = value; }
    }

    [Serializable]
    public struct JointLimits
    {
        [SerializeField] float m_Min, m_Max;
        public float min { get => m_Min; set => m_Min = value; }
        public float max { get => m_Max; set => m_Max = value; }
    }

    public class Joint : Component
    {
        [SerializeField] Rigidbody m_ConnectedBody;
        [SerializeField] Vector3 m_Anchor;
        [SerializeField] Vector3 m_Axis = Vector3.right;
        public Rigidbody connectedBody { get => m_ConnectedBody; set => m_ConnectedBody = value; }
        public Vector3 anchor { get => m_Anchor; set => m_Anchor = value; }
        public Vector3 axis { get => m_Axis; set => m_Axis = value; }
    }

    public class FixedJoint : Joint { }

    public class HingeJoint : Joint
    {
        internal static readonly List<HingeJoint> All = new List<HingeJoint>();
        public HingeJoint() { All.Add(this); }
        [SerializeField] JointMotor m_Motor;
        [SerializeField] JointLimits m_Limits;
        [SerializeField] bool m_UseMotor, m_UseLimits;
        [NonSerialized] float m_Angle;
        public JointMotor motor { get => m_Motor; set => m_Motor = value; }
        public JointLimits limits { get => m_Limits; set => m_Limits = value; }
        public bool useMotor { get => m_UseMotor; set => m_UseMotor = value; }
        public bool useLimits { get => m_UseLimits; set => m_UseLimits = value; }
        public float angle => m_Angle;

        // One physics step of the motor: turn at targetVelocity (degrees a second) within the limits.
        internal void Drive(float dt)
        {
            float target = m_Angle + (m_UseMotor ? m_Motor.targetVelocity * dt : 0f);
            if (m_UseLimits) target = Mathf.Clamp(target, m_Limits.min, m_Limits.max);
            if (target == m_Angle) return;
            Transform t = transform;
            t.RotateAround(t.TransformPoint(anchor), t.TransformDirection(axis), target - m_Angle);
            m_Angle = target;
        }
    }
}
