// Stand-in for Unity's UI (UnityEngine.UI): Selectable and Button. Not the real engine; plain and small.
// The host clicks a button with Host.Click (HostPointer.cs).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        // Unity's IsInteractable: its own flag, and no enabled CanvasGroup on it or above it that is not interactable.
        internal bool IsInteractableInHierarchy()
        {
            if (!interactable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.gameObject.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        // Unity's Button.Press: only an active, enabled, interactable button invokes onClick.
        internal void Press()
        {
            if (!isActiveAndEnabled || !IsInteractableInHierarchy())
            {
                return;
            }
            onClick.Invoke();
        }
    }
}
