// Stand-in for Unity's engine (UnityEngine): Physics2D (gravity, Raycast, the host's physics step) and RaycastHit2D.
// Not the real engine; plain and small. No gravity is applied, nothing collides and joints are not solved:
// each step only moves simulated Dynamic bodies by their velocity and turns them by their angular velocity.

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }

    public static class Physics2D
    {
        // Stored only; the step applies no gravity.
        public static Vector2 gravity = new Vector2(0f, -9.81f);

        // Nearest enabled collider on an active object in layerMask along the ray (circles and boxes,
        // axis-aligned). A ray starting inside a collider hits it at distance 0. A zero direction tests
        // the origin point only. A miss returns an empty hit (collider and transform null, distance 0).
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.sqrMagnitude > 0f ? direction.normalized : Vector2.zero;
            RaycastHit2D best = new RaycastHit2D();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                float t;
                if (!c.RayDistance(origin, dir, out t) || t > distance)
                {
                    continue;
                }
                if (best.collider == null || t < best.distance)
                {
                    best.collider = c;
                    best.distance = t;
                    best.point = origin + dir * t;
                }
            }
            return best;
        }

        // Called by the host loop after each fixed step: drag as Unity applies it (v *= 1 / (1 + dt * drag)),
        // then position += velocity * dt and z angle += angularVelocity * dt.
        internal static void HostStep(float dt)
        {
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (!body.simulated || body.isKinematic || !body.gameObject.activeInHierarchy)
                {
                    continue;
                }
                body.velocity *= 1f / (1f + dt * body.drag);
                body.angularVelocity *= 1f / (1f + dt * body.angularDrag);
                Vector2 v = body.velocity;
                body.transform.position += new Vector3(v.x * dt, v.y * dt, 0f);
                if (!body.freezeRotation && body.angularVelocity != 0f)
                {
                    body.rotation += body.angularVelocity * dt;
                }
            }
        }
    }
}
