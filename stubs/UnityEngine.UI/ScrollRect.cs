// Stand-in for Unity's UI (UnityEngine.UI): ScrollRect. Not the real engine; plain and small.
// Nothing drags it (no drag events reach it); velocity keeps moving the content with Unity's inertia
// (deceleration rate 0.135, vertical on), without Unity's elastic bounds.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        private const float decelerationRate = 0.135f;

        public RectTransform content;

        // Off: the content's x is left alone.
        public bool horizontal = true;

        // Content units per second.
        public Vector2 velocity;

        // Unity's ScrollRect.LateUpdate for a released, inertial scroll: velocity decays by decelerationRate per
        // second, an axis below 1 unit per second stops, and the content moves by velocity * time on the enabled axes.
        // The stand-in host has no LateUpdate pass, so it runs in Update.
        protected virtual void Update()
        {
            if (content == null || (velocity.x == 0f && velocity.y == 0f))
            {
                return;
            }
            float dt = Time.deltaTime;
            float decay = Mathf.Pow(decelerationRate, dt);
            Vector2 position = content.anchoredPosition;

            velocity.x *= decay;
            if (Mathf.Abs(velocity.x) < 1f)
            {
                velocity.x = 0f;
            }
            velocity.y *= decay;
            if (Mathf.Abs(velocity.y) < 1f)
            {
                velocity.y = 0f;
            }

            if (horizontal)
            {
                position.x += velocity.x * dt;
            }
            position.y += velocity.y * dt;
            content.anchoredPosition = position;
        }
    }
}
