// Stand-in for Unity's UI (UnityEngine.UI): Graphic, the base of visible UI elements, and VertexHelper. Not the real
// engine; plain and small. Nothing is drawn and no meshes are built.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual bool raycastTarget { get; set; } = true;

        // The object's transform; null if it is a plain Transform.
        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        // Unity's default: an active, enabled raycast target takes the hit (its rect was already tested).
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            return raycastTarget && isActiveAndEnabled;
        }

        // Builds the element's mesh in Unity; the stand-in never rebuilds meshes, so the default leaves vh empty.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }

        // Graphics in draw order: root objects in creation order, each hierarchy depth first, parents before
        // children, earlier siblings first. The last one is drawn on top.
        internal static List<Graphic> InDrawOrder()
        {
            List<Graphic> result = new List<Graphic>();
            foreach (GameObject go in Host.gameObjects.ToArray())
            {
                if (go != null && go.transform.parent == null)
                {
                    result.AddRange(go.GetComponentsInChildren<Graphic>(true));
                }
            }
            return result;
        }
    }

    public class VertexHelper
    {
        // The stand-in builds no meshes, so a VertexHelper never holds vertices and Clear has nothing to remove.
        public void Clear()
        {
        }
    }
}
