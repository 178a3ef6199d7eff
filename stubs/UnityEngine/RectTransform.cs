// Stand-in for Unity's engine (UnityEngine): RectTransform. Not the real engine; plain and small.
// Unity's formulas: rect size = parent rect size * (anchorMax - anchorMin) + sizeDelta (a root, or a parent
// without RectTransform, counts as size 0, so its rect is sizeDelta); rect = (-pivot * size, size).
// anchoredPosition is the local position's x and y (the stand-in's simplification: the anchor reference point
// is taken as the parent's pivot). offsetMin/offsetMax are the edges relative to the anchors.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        private Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        private Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        private Vector2 pivotValue = new Vector2(0.5f, 0.5f);
        private Vector2 sizeDeltaValue = new Vector2(100f, 100f);

        internal RectTransform()
        {
        }

        public Vector2 anchorMin
        {
            get { return anchorMinValue; }
            set { anchorMinValue = value; }
        }

        public Vector2 anchorMax
        {
            get { return anchorMaxValue; }
            set { anchorMaxValue = value; }
        }

        public Vector2 pivot
        {
            get { return pivotValue; }
            set { pivotValue = value; }
        }

        public Vector2 sizeDelta
        {
            get { return sizeDeltaValue; }
            set { sizeDeltaValue = value; }
        }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        // Lower-left corner relative to the lower-left anchor.
        public Vector2 offsetMin
        {
            get { return anchoredPosition - new Vector2(sizeDeltaValue.x * pivotValue.x, sizeDeltaValue.y * pivotValue.y); }
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDeltaValue -= offset;
                anchoredPosition += new Vector2(offset.x * (1f - pivotValue.x), offset.y * (1f - pivotValue.y));
            }
        }

        // Upper-right corner relative to the upper-right anchor.
        public Vector2 offsetMax
        {
            get { return anchoredPosition + new Vector2(sizeDeltaValue.x * (1f - pivotValue.x), sizeDeltaValue.y * (1f - pivotValue.y)); }
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDeltaValue += offset;
                anchoredPosition += new Vector2(offset.x * pivotValue.x, offset.y * pivotValue.y);
            }
        }

        // In local space, relative to the pivot.
        public Rect rect
        {
            get
            {
                RectTransform p = parent as RectTransform;
                Vector2 parentSize = p == null ? new Vector2(0f, 0f) : p.rect.size;
                float w = parentSize.x * (anchorMaxValue.x - anchorMinValue.x) + sizeDeltaValue.x;
                float h = parentSize.y * (anchorMaxValue.y - anchorMinValue.y) + sizeDeltaValue.y;
                return new Rect(-pivotValue.x * w, -pivotValue.y * h, w, h);
            }
        }
    }
}
