// Stand-in for Unity's engine (UnityEngine): Rigidbody2D and ForceMode2D. Not the real engine; plain and small.
// Forces change velocity at once (Force: force / mass * Time.fixedDeltaTime, Impulse: force / mass).
// Torque changes angularVelocity (degrees per second) by torque / inertia, converted from radians.
// inertia is stored; until it is set it reads the body's mass (a plain default, not derived from colliders).
// Only Dynamic bodies (isKinematic false) take forces. Physics2D.HostStep moves the bodies.

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        // Degrees per second, counter-clockwise positive.
        public float angularVelocity;
        public float mass = 1f;
        public float drag = 0f;
        public float angularDrag = 0.05f;
        public bool isKinematic;
        public bool simulated = true;
        // Local offset of the centre of mass from the transform's origin (rotated with the body, not scaled).
        public Vector2 centerOfMass;

        private bool freezeRotationValue;
        private float? inertiaValue;

        // Frozen rotation also stops the body turning (as Box2D's fixed rotation does).
        public bool freezeRotation
        {
            get { return freezeRotationValue; }
            set
            {
                freezeRotationValue = value;
                if (value)
                {
                    angularVelocity = 0f;
                }
            }
        }

        public float inertia
        {
            get { return inertiaValue ?? mass; }
            set { inertiaValue = value; }
        }

        // The transform's z angle in degrees.
        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set
            {
                Vector3 e = transform.eulerAngles;
                transform.eulerAngles = new Vector3(e.x, e.y, value);
            }
        }

        // Rotates a body-local vector into world space (rotation only, no scale).
        public Vector2 GetRelativeVector(Vector2 relativeVector)
        {
            float r = rotation * Mathf.Deg2Rad;
            float c = Mathf.Cos(r);
            float s = Mathf.Sin(r);
            return new Vector2(relativeVector.x * c - relativeVector.y * s, relativeVector.x * s + relativeVector.y * c);
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic)
            {
                return;
            }
            velocity += force / mass * StepFactor(mode);
        }

        public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode = ForceMode2D.Force)
        {
            AddForce(GetRelativeVector(relativeForce), mode);
        }

        // The force at a world point also turns the body by the torque about its centre of mass.
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            AddForce(force, mode);
            Vector2 arm = position - WorldCenterOfMass();
            AddTorque(arm.x * force.y - arm.y * force.x, mode);
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic || freezeRotation)
            {
                return;
            }
            angularVelocity += torque / inertia * StepFactor(mode) * Mathf.Rad2Deg;
        }

        private static float StepFactor(ForceMode2D mode)
        {
            return mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f;
        }

        private Vector2 WorldCenterOfMass()
        {
            Vector3 p = transform.position;
            return new Vector2(p.x, p.y) + GetRelativeVector(centerOfMass);
        }
    }
}
