// Stand-in for Unity's engine (UnityEngine): ParticleSystem, Texture2D, Sprite, Renderer, SpriteRenderer.
// Not the real engine; plain and small. They hold values; nothing is drawn or emitted.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool playing;

        public Color startColor = new Color(1f, 1f, 1f, 1f);
        public float startSpeed = 5f;
        public float startDelay;

        // True from Play until Stop (or Simulate, which leaves the system paused).
        public bool isPlaying
        {
            get { return playing; }
        }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        // Removes the live particles; there are none to remove here, and playing is unchanged.
        public void Clear()
        {
        }

        // Fast-forwards t seconds and pauses, as Unity's Simulate does.
        public void Simulate(float t)
        {
            playing = false;
        }
    }

    public class Texture2D : Object
    {
    }

    // Made with Sprite.Create, as in Unity; it only carries its name here.
    public class Sprite : Object
    {
        private Sprite()
        {
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite();
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = new Color(1f, 1f, 1f, 1f);
    }
}
