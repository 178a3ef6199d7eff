// Stand-in for Unity's engine (UnityEngine): Canvas and CanvasGroup. Not the real engine; plain and small.
// A canvas is taken as Screen Space Overlay: UI world positions are screen pixels. Nothing is drawn.

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }

    // blocksRaycasts false hides the graphics on it and below it from EventSystem.RaycastAll; interactable false
    // makes the Selectables on it and below it not interactable. alpha is stored (nothing is drawn).
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}
