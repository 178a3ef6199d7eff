// Stand-in for Unity's engine (UnityEngine): the host's UI pointer part, what Unity's input module does when a pointer
// goes down, up or clicks on a UI object. Not the real engine; plain and small.
// Host.PointerDown(target, screenPos): target is the object the pointer hit (pointerCurrentRaycast.gameObject);
//   position and pressPosition are screenPos.
// Host.PointerUp(target, screenPos): position is screenPos; pressPosition stays the last press's position.
// Host.Click(target): PointerDown and PointerUp at the centre of target's rect, then the click.
// As Unity's ExecuteEvents, an event goes to the first object from target upward that has an active, enabled handler
// (EventTrigger or Selectable for down and up; EventTrigger or Button for the click). There, every EventTrigger gets
// the entries of that type, and for the click a Button invokes onClick if it is active, enabled and interactable
// (its own flag and every CanvasGroup above it). Nothing happens if target is not active in the hierarchy.
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Host
    {
        // One pointer, kept from its press to its release, as Unity keeps a pointer's event data.
        private static PointerEventData pointerData;

        public static void PointerDown(GameObject target, Vector2 screenPos)
        {
            pointerData = new PointerEventData(EventSystem.current);
            pointerData.position = screenPos;
            pointerData.pressPosition = screenPos;
            pointerData.pointerCurrentRaycast = Hit(target);
            Send(target, EventTriggerType.PointerDown);
        }

        public static void PointerUp(GameObject target, Vector2 screenPos)
        {
            if (pointerData == null)
            {
                pointerData = new PointerEventData(EventSystem.current);
                pointerData.pressPosition = screenPos;
            }
            pointerData.position = screenPos;
            pointerData.pointerCurrentRaycast = Hit(target);
            Send(target, EventTriggerType.PointerUp);
        }

        public static void Click(GameObject target)
        {
            Vector2 center = ScreenCenter(target);
            PointerDown(target, center);
            PointerUp(target, center);
            Send(target, EventTriggerType.PointerClick);
        }

        private static RaycastResult Hit(GameObject target)
        {
            RaycastResult hit = new RaycastResult();
            hit.gameObject = target;
            return hit;
        }

        private static Vector2 ScreenCenter(GameObject target)
        {
            RectTransform rt = target.transform as RectTransform;
            if (rt == null)
            {
                return new Vector2(target.transform.position.x, target.transform.position.y);
            }
            Vector2 c = rt.rect.center;
            Vector3 p = rt.TransformPoint(new Vector3(c.x, c.y, 0f));
            return new Vector2(p.x, p.y);
        }

        private static void Send(GameObject target, EventTriggerType type)
        {
            if (target == null || !target.activeInHierarchy)
            {
                return;
            }
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                MonoBehaviour[] behaviours = t.gameObject.GetComponents<MonoBehaviour>();
                bool handled = false;
                foreach (MonoBehaviour b in behaviours)
                {
                    if (!b.isActiveAndEnabled)
                    {
                        continue;
                    }
                    if (b is EventTrigger || b is Button || (type != EventTriggerType.PointerClick && b is Selectable))
                    {
                        handled = true;
                    }
                }
                if (!handled)
                {
                    continue;
                }
                // Component order, as Unity calls the handlers on one object.
                foreach (MonoBehaviour b in behaviours)
                {
                    if (!b.isActiveAndEnabled)
                    {
                        continue;
                    }
                    if (b is EventTrigger)
                    {
                        ((EventTrigger)b).Execute(type, pointerData);
                    }
                    else if (b is Button && type == EventTriggerType.PointerClick)
                    {
                        ((Button)b).Press();
                    }
                }
                return;
            }
        }
    }
}
