// Stand-in for UnityEngine.Rigidbody2D, ForceMode2D and RigidbodyInterpolation2D: a 2D body moved by Physics2D.Step.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public enum RigidbodyInterpolation2D { None = 0, Interpolate = 1, Extrapolate = 2 }

    public sealed class Rigidbody2D : Component
    {
        internal static readonly List<Rigidbody2D> s_all = new List<Rigidbody2D>();

        [NonSerialized] Vector2 m_velocity;
        public float gravityScale = 1f;
        public float mass = 1f;
        public bool isKinematic;
        public bool simulated = true;
        public bool fixedAngle;
        public RigidbodyInterpolation2D interpolation;

        [NonSerialized] bool m_sleeping;
        [NonSerialized] Vector2 m_force;
        [NonSerialized] internal Vector3 m_stepStart;   // position before this step's move

        public Rigidbody2D() { s_all.Add(this); }

        // Setting a velocity wakes a sleeping body, as Box2D does.
        public Vector2 velocity
        {
            get => m_velocity;
            set { m_velocity = value; if (value.sqrMagnitude > 0f) m_sleeping = false; }
        }

        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            m_sleeping = false;
            if (mode == ForceMode2D.Impulse) velocity += force / Mass;
            else m_force += force;
        }

        // A sleeping body stands still until woken.
        public void Sleep() { m_sleeping = true; m_velocity = Vector2.zero; }
        public void WakeUp() { m_sleeping = false; }

        float Mass => mass > 0f ? mass : 1f;

        internal bool IsDynamic => !isKinematic;

        // A body takes part when it is a live scene object, active and simulated.
        internal bool Live => simulated && (Object)this != null && !gameObject.m_isAsset && gameObject.activeInHierarchy;

        // Velocity and gravity integrated over one fixed step (semi-implicit Euler).
        internal void Integrate(float dt)
        {
            m_stepStart = transform.position;
            if (m_sleeping) { m_force = Vector2.zero; return; }
            // A kinematic body keeps its velocity: no gravity, no forces.
            if (!isKinematic) velocity += (Physics2D.gravity * gravityScale + m_force / Mass) * dt;
            m_force = Vector2.zero;
            if (velocity.sqrMagnitude > 0f)
                transform.position += new Vector3(velocity.x * dt, velocity.y * dt, 0f);
        }
    }
}
