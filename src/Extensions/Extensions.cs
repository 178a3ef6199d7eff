/*
 * Extension methods for Unity UI layout and colour. RectTransformExtensions reads and edits the
 * anchors, offsets, scale and anchored position of RectTransforms, and GraphicExtensions changes
 * one colour channel of a Graphic or SpriteRenderer. Most anchor helpers come in Graphic,
 * GameObject and Transform overloads; the first two forward to the Transform version, which does
 * nothing unless the transform is a RectTransform. The position and anchor setters return the same
 * RectTransform, so calls can be chained.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Extensions
{
    public static class RectTransformExtensions
    {
        public static RectTransform GetRectTransform(this Graphic graphic)
        {
            return graphic.rectTransform;
        }
        /// <summary>
        /// Returns null instead of throwing when the object has a plain Transform.
        /// </summary>
        public static RectTransform GetRectTransform(this GameObject graphic)
        {
            if (graphic.transform is RectTransform)
            {
                return graphic.transform as RectTransform;
            }
            return null;
        }
        public static void SetLocalScale(this RectTransform trans, float scaleX = 1f, float scaleY = 1f)
        {
			// The z scale stays 1, so the transform is not flattened.
			trans.localScale = new Vector3(scaleX, scaleY, 1f);
        }
        /// <summary>
        /// The values go straight into offsetMin and offsetMax, which Unity measures from the
        /// anchors with positive meaning up and right. So a 10-unit inset on every edge needs left
        /// and bottom of 10 but right and top of -10.
        /// </summary>
        public static void SetOffset(this RectTransform trans, float top = 0f, float right = 0f, float bottom = 0f, float left = 0f)
        {
            trans.offsetMin = new Vector2(left, bottom);
            trans.offsetMax = new Vector2(right, top);
        }
        /// <summary>
        /// With isRelative the value is added to the current x; otherwise it replaces x. The y
        /// component is kept, and because anchoredPosition is a struct property, the copy is edited
        /// and written back.
        /// </summary>
        public static RectTransform SetAnchoredPositionX(this RectTransform trans, float x, bool isRelative = false)
        {
            Vector2 anchoredPos = trans.anchoredPosition;
            if (isRelative == true)
            {
                anchoredPos.x += x;
            }
            else
            {
                anchoredPos.x = x;
            }
            trans.anchoredPosition = anchoredPos;
            return trans;
        }
        public static RectTransform SetAnchoredPositionY(this RectTransform trans, float y, bool isRelative = false)
        {
            Vector2 anchoredPos = trans.anchoredPosition;
            if (isRelative == true)
            {
                anchoredPos.y += y;
            }
            else
            {
                anchoredPos.y = y;
            }
            trans.anchoredPosition = anchoredPos;
            return trans;
        }
        /// <summary>
        /// Returns the pivot's position in parent-normalized anchor space. Anchors (0.2, 0.4) to
        /// (0.6, 0.8) with pivot (0.5, 0.5) give (0.2 + 0.4 * 0.5, 0.4 + 0.4 * 0.5) = (0.4, 0.6).
        /// </summary>
        public static Vector2 GetAnchorBasedPos(this RectTransform trans)
        {
            Vector2 pivot = trans.pivot;
            return new Vector2(trans.anchorMin.x + GetAnchorBasedWidth(trans) * pivot.x, trans.anchorMin.y + GetAnchorBasedHeight(trans) * pivot.y);
        }
        /// <summary>
        /// Inverse of GetAnchorBasedPos: moves the anchor box, at its current size, so that its
        /// pivot lands on pos. Anchors (0.2, 0.4) to (0.6, 0.8) with pivot (0.5, 0.5) and pos (0.5,
        /// 0.5) become (0.3, 0.3) to (0.7, 0.7). Width and height are read before either anchor is
        /// assigned.
        /// </summary>
        public static RectTransform SetAnchorBasedPos(this RectTransform trans, Vector2 pos)
        {
            Vector2 pivot = trans.pivot;
            Vector2 min = new Vector2(pos.x - GetAnchorBasedWidth(trans) * pivot.x, pos.y - GetAnchorBasedHeight(trans) * pivot.y);
            Vector2 max = new Vector2(pos.x + GetAnchorBasedWidth(trans) * (1f - pivot.x), pos.y + GetAnchorBasedHeight(trans) * (1f - pivot.y));
            trans.anchorMin = min;
            trans.anchorMax = max;
            return trans;
        }
        /// <summary>
        /// Abs keeps the size positive even when the max anchor lies below the min anchor.
        /// </summary>
        public static float GetAnchorBasedWidth(this RectTransform trans)
        {
            return Mathf.Abs(trans.anchorMax.x - trans.anchorMin.x);
        }
        public static float GetAnchorBasedHeight(this RectTransform trans)
        {
            return Mathf.Abs(trans.anchorMax.y - trans.anchorMin.y);
        }
        public static void AnchorsToCorners(this Graphic Selection)
        {
            Selection.transform.AnchorsToCorners();
        }
        public static void AnchorsToCorners(this GameObject Selection)
        {
            Selection.transform.AnchorsToCorners();
        }
        /// <summary>
        /// Folds the pixel offsets into the anchors, so the rect keeps its corners but now
        /// stretches with its parent. Each offset is divided by the parent's size: with parent
        /// width 200, anchorMin.x 0 and offsetMin.x 20, the new anchorMin.x is 0.1. The transform
        /// and its parent must both be RectTransforms, or nothing changes.
        /// </summary>
        public static void AnchorsToCorners(this Transform transform)
        {
            RectTransform t = transform as RectTransform;
            RectTransform pt = transform.parent as RectTransform;

            if (t != null && pt != null)
            {
                Vector2 newAnchorsMin = new Vector2(t.anchorMin.x + t.offsetMin.x / pt.rect.width, t.anchorMin.y + t.offsetMin.y / pt.rect.height);
                Vector2 newAnchorsMax = new Vector2(t.anchorMax.x + t.offsetMax.x / pt.rect.width, t.anchorMax.y + t.offsetMax.y / pt.rect.height);

                t.anchorMin = newAnchorsMin;
				t.anchorMax = newAnchorsMax;
                // Zeroing the offsets puts the corners exactly on the new anchors.
                t.offsetMax = t.offsetMin = new Vector2(0, 0);
            }
        }
        public static void CornersToAnchors(this Graphic Selection)
        {
            Selection.transform.CornersToAnchors();
        }
        public static void CornersToAnchors(this GameObject Selection)
        {
            Selection.transform.CornersToAnchors();
        }
        /// <summary>
        /// Works the other way round: zeroing the offsets snaps the rect to its current anchors,
        /// which changes its size unless the offsets were already zero.
        /// </summary>
        public static void CornersToAnchors(this Transform transform)
        {
            RectTransform t = transform as RectTransform;

            if (t != null)
                t.offsetMax = t.offsetMin = new Vector2(0, 0);
        }
        public static void SetAnchorMinX(this Graphic Selection, float x)
        {
            Selection.transform.SetAnchorMinX(x);
        }
        public static void SetAnchorMinX(this GameObject Selection, float x)
        {
            Selection.transform.SetAnchorMinX(x);
        }
        /// <summary>
        /// Writes one anchor component through a copy, because anchorMin is a struct property, and
        /// leaves the other component as it was. The Y and AnchorMax setters below work the same
        /// way.
        /// </summary>
        public static void SetAnchorMinX(this Transform transform, float x)
        {
            RectTransform t = transform as RectTransform;
            if (t != null)
            {
                Vector2 newAnchorsMin = t.anchorMin;
                newAnchorsMin.x = x;
                t.anchorMin = newAnchorsMin;
            }
        }
        public static void SetAnchorMinY(this Graphic Selection, float y)
        {
            Selection.transform.SetAnchorMinY(y);
        }
        public static void SetAnchorMinY(this GameObject Selection, float y)
        {
            Selection.transform.SetAnchorMinY(y);
        }
        public static void SetAnchorMinY(this Transform transform, float y)
        {
            RectTransform t = transform as RectTransform;
            if (t != null)
            {
                Vector2 newAnchorsMin = t.anchorMin;
                newAnchorsMin.y = y;
                t.anchorMin = newAnchorsMin;
            }
        }
        public static void SetAnchorMaxX(this Graphic Selection, float x)
        {
            Selection.transform.SetAnchorMaxX(x);
        }
        public static void SetAnchorMaxX(this GameObject Selection, float x)
        {
            Selection.transform.SetAnchorMaxX(x);
        }
        public static void SetAnchorMaxX(this Transform transform, float x)
        {
            RectTransform t = transform as RectTransform;
            if (t != null)
            {
                Vector2 newAnchorsMax = t.anchorMax;
                newAnchorsMax.x = x;
                t.anchorMax = newAnchorsMax;
            }
        }
        public static void SetAnchorMaxY(this Graphic Selection, float y)
        {
            Selection.transform.SetAnchorMaxY(y);
        }
        public static void SetAnchorMaxY(this GameObject Selection, float y)
        {
            Selection.transform.SetAnchorMaxY(y);
        }
        public static void SetAnchorMaxY(this Transform transform, float y)
        {
            RectTransform t = transform as RectTransform;
            if (t != null)
            {
                Vector2 newAnchorsMax = t.anchorMax;
                newAnchorsMax.y = y;
                t.anchorMax = newAnchorsMax;
            }
        }
    }
    /// <summary>
    /// Each setter copies the colour, changes one channel and assigns it back. This is needed
    /// because Color is a struct and the property returns a copy; the other channels are kept.
    /// </summary>
    public static class GraphicExtensions
    {
        public static void SetAlpha(this Graphic graphic, float alpha)
        {
            Color color = graphic.color;
            color.a = alpha;
            graphic.color = color;
        }
        public static void SetRed(this Graphic graphic, float red)
        {
            Color color = graphic.color;
            color.r = red;
            graphic.color = color;
        }
        public static void SetGreen(this Graphic graphic, float green)
        {
            Color color = graphic.color;
            color.g = green;
            graphic.color = color;
        }
        public static void SetBlue(this Graphic graphic, float blue)
        {
            Color color = graphic.color;
            color.b = blue;
            graphic.color = color;
        }
        public static void SetAlpha(this SpriteRenderer renderer, float alpha)
        {
            Color color = renderer.color;
            color.a = alpha;
            renderer.color = color;
        }
    }
}
