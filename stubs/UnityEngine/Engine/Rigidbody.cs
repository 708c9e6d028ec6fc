// Stand-in for Unity's UnityEngine.Rigidbody, ForceMode and RigidbodyConstraints: the body keeps its settings and is
// integrated at each fixed step (gravity, forces in each ForceMode, drag, constraints), writing its transform; a body
// with a sphere collider stops at colliders without a rigidbody (Physics.Contact); bodies do not collide with each
// other (raycasts, sphere casts and triggers: Physics.cs).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        static readonly List<Rigidbody> s_all = new List<Rigidbody>();

        static Rigidbody()
        {
            StandIn.Frames.PhysicsStep += Step;
        }

        public Rigidbody()
        {
            lock (s_all) s_all.Add(this);
        }

        Vector3 _velocity;
        Vector3 _angularVelocity;
        Vector3 _force;          // accumulated Force-mode forces, applied at the next step
        Vector3 _acceleration;   // accumulated Acceleration-mode accelerations
        Vector3 _deltaV;         // accumulated Impulse/VelocityChange, applied at the next step
        /// <summary>
        /// Only Sleep() sets this flag. Unity also puts a slow body to sleep on its own, but this
        /// stub never does, so an untouched body keeps integrating every step.
        /// </summary>
        bool _sleeping;

        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;

        public Vector3 velocity
        {
            get => _velocity;
            set { _velocity = value; _sleeping = false; }
        }

        public Vector3 angularVelocity
        {
            get => _angularVelocity;
            set { _angularVelocity = value; _sleeping = false; }
        }

        /// <summary>
        /// Setting position writes the transform at once, while in Unity a set Rigidbody.position
        /// reaches the transform only after the next physics step.
        /// </summary>
        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: _force += force; break;
                case ForceMode.Acceleration: _acceleration += force; break;
                case ForceMode.Impulse: _deltaV += force / (mass > 0f ? mass : 1f); break;
                case ForceMode.VelocityChange: _deltaV += force; break;
            }
            _sleeping = false;
        }

        public void Sleep()
        {
            _sleeping = true;
            _velocity = Vector3.zero;
            _angularVelocity = Vector3.zero;
            _force = _acceleration = _deltaV = Vector3.zero;
        }

        public bool IsSleeping() => _sleeping;

        internal bool Simulated => this != null && gameObject != null && gameObject.activeInHierarchy;

        static void Step(float dt)
        {
            Rigidbody[] bodies;
            lock (s_all)
            {
                s_all.RemoveAll(b => b == null);
                bodies = s_all.ToArray();
            }
            foreach (Rigidbody b in bodies)
                if (b.Simulated) b.Integrate(dt);
            Physics.RunTriggers(bodies);
        }

        static Vector3 Freeze(Vector3 v, RigidbodyConstraints c, RigidbodyConstraints fx, RigidbodyConstraints fy, RigidbodyConstraints fz)
        {
            if ((c & fx) != 0) v.x = 0f;
            if ((c & fy) != 0) v.y = 0f;
            if ((c & fz) != 0) v.z = 0f;
            return v;
        }

        void Integrate(float dt)
        {
            if (isKinematic)
            {
                _force = _acceleration = _deltaV = Vector3.zero;
                return;
            }
            if (_sleeping) return;

            float invMass = mass > 0f ? 1f / mass : 1f;
            Vector3 v = _velocity + _deltaV;
            if (useGravity) v += Physics.gravity * dt;
            v += (_force * invMass + _acceleration) * dt;
            v *= 1f / (1f + drag * dt);
            v = Freeze(v, constraints, RigidbodyConstraints.FreezePositionX, RigidbodyConstraints.FreezePositionY, RigidbodyConstraints.FreezePositionZ);

            Vector3 w = _angularVelocity;
            w *= 1f / (1f + angularDrag * dt);
            w = Freeze(w, constraints, RigidbodyConstraints.FreezeRotationX, RigidbodyConstraints.FreezeRotationY, RigidbodyConstraints.FreezeRotationZ);
            if (w.magnitude > maxAngularVelocity) w = w.normalized * maxAngularVelocity;

            _velocity = v;
            _angularVelocity = w;
            _force = _acceleration = _deltaV = Vector3.zero;

            Vector3 motion = v * dt;
            SphereCollider sphere = detectCollisions ? GetComponent<SphereCollider>() : null;
            if (sphere != null && sphere.enabled && !sphere.isTrigger) motion = Physics.Contact(sphere, motion, ref v);
            _velocity = v;
            if (motion != Vector3.zero) transform.position = transform.position + motion;
            float angle = w.magnitude * dt * Mathf.Rad2Deg;
            if (angle > 0f) transform.rotation = Quaternion.AngleAxis(angle, w.normalized) * transform.rotation;
        }
    }
}
