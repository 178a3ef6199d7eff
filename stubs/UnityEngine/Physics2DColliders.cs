// Stand-in for Unity's engine (UnityEngine): Collider2D, CircleCollider2D, BoxCollider2D. Not the real engine; plain and small.
// Colliders hold their shape; nothing collides. Physics2D.Raycast reads them as shapes axis-aligned in world
// space: centre = transform.TransformPoint(offset), sizes scaled by the transform's lossy scale.

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        // Stored only: the host decides which contacts happen (Host.Enter/Exit).
        public bool isTrigger;

        internal Vector2 WorldCenter()
        {
            Vector3 p = transform.TransformPoint(new Vector3(offset.x, offset.y, 0f));
            return new Vector2(p.x, p.y);
        }

        // Distance along the unit direction dir from origin to the shape; 0 when origin is inside; false on a miss.
        internal virtual bool RayDistance(Vector2 origin, Vector2 dir, out float distance)
        {
            distance = 0f;
            return false;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override bool RayDistance(Vector2 origin, Vector2 dir, out float distance)
        {
            distance = 0f;
            Vector3 s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            Vector2 m = origin - WorldCenter();
            float c = Vector2.Dot(m, m) - r * r;
            if (c <= 0f)
            {
                return true;
            }
            float b = Vector2.Dot(m, dir);
            float disc = b * b - c;
            if (b >= 0f || disc < 0f)
            {
                return false;
            }
            distance = -b - Mathf.Sqrt(disc);
            return true;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override bool RayDistance(Vector2 origin, Vector2 dir, out float distance)
        {
            distance = 0f;
            Vector3 s = transform.lossyScale;
            Vector2 half = new Vector2(size.x * Mathf.Abs(s.x), size.y * Mathf.Abs(s.y)) * 0.5f;
            Vector2 c = WorldCenter();
            Vector2 min = c - half;
            Vector2 max = c + half;
            // Slab test on x and y.
            float tMin = 0f;
            float tMax = float.PositiveInfinity;
            if (!Slab(origin.x, dir.x, min.x, max.x, ref tMin, ref tMax) || !Slab(origin.y, dir.y, min.y, max.y, ref tMin, ref tMax))
            {
                return false;
            }
            distance = tMin;
            return true;
        }

        private static bool Slab(float o, float d, float min, float max, ref float tMin, ref float tMax)
        {
            if (d == 0f)
            {
                return o >= min && o <= max;
            }
            float t1 = (min - o) / d;
            float t2 = (max - o) / d;
            if (t1 > t2)
            {
                float t = t1;
                t1 = t2;
                t2 = t;
            }
            tMin = Mathf.Max(tMin, t1);
            tMax = Mathf.Min(tMax, t2);
            return tMin <= tMax;
        }
    }
}
