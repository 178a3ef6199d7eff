// Stand-in for Unity's engine (UnityEngine): Transform. Not the real engine; plain and small.
// Local position, rotation and scale relative to the parent; world values are composed through the hierarchy
// (world point = parent's TransformPoint(localPosition + localRotation * (localScale * p))), as Unity does
// for hierarchies without skew.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal List<Transform> children = new List<Transform>();

        private Vector3 localPositionValue = new Vector3(0f, 0f, 0f);
        private Quaternion localRotationValue = Quaternion.identity;
        private Vector3 localScaleValue = new Vector3(1f, 1f, 1f);

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get { return localPositionValue; }
            set { localPositionValue = value; }
        }

        public Quaternion localRotation
        {
            get { return localRotationValue; }
            set { localRotationValue = value; }
        }

        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; }
        }

        public Vector3 position
        {
            get { return parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
            set { localPositionValue = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
            set { localRotationValue = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotationValue.eulerAngles; }
            set { localRotationValue = Quaternion.Euler(value); }
        }

        // Product of the scales up the hierarchy.
        public Vector3 lossyScale
        {
            // Multiplies the scales axis by axis and ignores rotation. Unity's lossyScale differs
            // when a rotated child sits under a parent with non-uniform scale, because there the
            // real world scale is skewed.
            get { return parentValue == null ? localScaleValue : Mul(parentValue.lossyScale, localScaleValue); }
        }

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return parentValue == null ? this : parentValue.root; }
        }

        public IEnumerator GetEnumerator()
        {
            // Enumerates a copy of the children, so reparenting them inside a foreach still visits
            // each one. Unity's enumerator walks the children by index, and reparenting children
            // during that loop skips some of them.
            return children.ToArray().GetEnumerator();
        }

        // worldPositionStays keeps world position, rotation and scale; otherwise the local values are kept.
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentValue)
            {
                return;
            }
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            if (parentValue != null)
            {
                parentValue.children.Remove(this);
            }
            parentValue = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                localScale = p == null ? worldScale : Div(worldScale, p.lossyScale);
            }
            gameObject.HierarchyActivationChanged(wasActive);
        }

        // Direct children by name; a path with '/' walks down the hierarchy.
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.parentValue)
            {
                if (t == p)
                {
                    return true;
                }
            }
            return false;
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPositionValue + localRotationValue * Mul(localScaleValue, p);
            return parentValue == null ? local : parentValue.TransformPoint(local);
        }

        public Vector3 TransformPoint(float x, float y, float z)
        {
            return TransformPoint(new Vector3(x, y, z));
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parentValue == null ? p : parentValue.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(localRotationValue) * (inParent - localPositionValue), localScaleValue);
        }

        public Vector3 TransformDirection(Vector3 d)
        {
            return rotation * d;
        }

        public Vector3 InverseTransformDirection(Vector3 d)
        {
            return Quaternion.Inverse(rotation) * d;
        }

        public Vector3 InverseTransformDirection(float x, float y, float z)
        {
            return InverseTransformDirection(new Vector3(x, y, z));
        }

        // Scale and rotation, no translation.
        public Vector3 TransformVector(Vector3 v)
        {
            Vector3 local = localRotationValue * Mul(localScaleValue, v);
            return parentValue == null ? local : parentValue.TransformVector(local);
        }

        // Turns by the euler angles in local space (Unity's default Space.Self).
        public void Rotate(Vector3 eulers)
        {
            localRotationValue = localRotationValue * Quaternion.Euler(eulers);
        }

        // Moves this transform's place in the hierarchy to another one (AddComponent<RectTransform> swaps).
        internal Transform ReplaceWith(Transform other)
        {
            other.gameObject = gameObject;
            other.localPositionValue = localPositionValue;
            other.localRotationValue = localRotationValue;
            other.localScaleValue = localScaleValue;
            other.parentValue = parentValue;
            other.children = children;
            if (parentValue != null)
            {
                parentValue.children[parentValue.children.IndexOf(this)] = other;
            }
            foreach (Transform child in children)
            {
                child.parentValue = other;
            }
            children = new List<Transform>();
            parentValue = null;
            destroyed = true;
            return other;
        }

        private static Vector3 Mul(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        // Component-wise division; a zero scale gives 0 on that axis.
        private static Vector3 Div(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }
    }
}
