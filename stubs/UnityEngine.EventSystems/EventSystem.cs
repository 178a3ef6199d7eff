// Stand-in for Unity's UI event system (UnityEngine.EventSystems): EventSystem, BaseEventData, PointerEventData,
// RaycastResult. Not the real engine; plain and small.
// RaycastAll assumes one Screen-Space-Overlay canvas: a RectTransform's world position is in screen pixels.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        // The first enabled EventSystem on an active object, in creation order; null if none.
        public static EventSystem current
        {
            get
            {
                foreach (EventSystem e in FindObjectsOfType<EventSystem>())
                {
                    if (e.enabled)
                    {
                        return e;
                    }
                }
                return null;
            }
        }

        // Clears the list, then adds the graphics under eventData.position, topmost (drawn last) first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            List<Graphic> drawOrder = Graphic.InDrawOrder();
            for (int i = drawOrder.Count - 1; i >= 0; i--)
            {
                if (IsHit(drawOrder[i], eventData.position))
                {
                    RaycastResult result = new RaycastResult();
                    result.gameObject = drawOrder[i].gameObject;
                    raycastResults.Add(result);
                }
            }
        }

        // As Unity's GraphicRaycaster: an active, enabled raycast target whose rect holds the point, whose
        // Raycast agrees, and with no enabled CanvasGroup above it (itself included) that blocks raycasts.
        private static bool IsHit(Graphic graphic, Vector2 screenPoint)
        {
            if (!graphic.raycastTarget || !graphic.isActiveAndEnabled)
            {
                return false;
            }
            RectTransform rt = graphic.rectTransform;
            if (rt == null)
            {
                return false;
            }
            // Into the rect's local space; Unity's Rect.Contains includes the min edges and excludes the max edges.
            Vector3 local = rt.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rt.position.z));
            Rect rect = rt.rect;
            if (local.x < rect.x || local.x >= rect.x + rect.width || local.y < rect.y || local.y >= rect.y + rect.height)
            {
                return false;
            }
            if (!graphic.Raycast(screenPoint, null))
            {
                return false;
            }
            for (Transform t = graphic.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.gameObject.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.blocksRaycasts)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public Vector2 pressPosition;
        public RaycastResult pointerCurrentRaycast;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }
}
