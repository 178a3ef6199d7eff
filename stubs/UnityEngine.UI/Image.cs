// Stand-in for Unity's UI (UnityEngine.UI): Image. Not the real engine; plain and small. Nothing is drawn.

namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        // Clamped to 0..1, as Unity.
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp(value, 0f, 1f); }
        }
    }
}
