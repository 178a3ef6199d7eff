// Stand-in for Unity's engine (UnityEngine): GameObject and SendMessageOptions. Not the real engine; plain and small.
// Every GameObject has a Transform; `new GameObject(name, typeof(RectTransform))` or AddComponent<RectTransform>()
// gives it a RectTransform instead, as UI objects have in Unity.
// Awake runs when a component is added to an object active in the hierarchy, or when its object first becomes so.
// To build a scene whose fields are wired before Awake (as Unity's scene load does), build it under an
// inactive object and activate that at the end.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each object's component list with its Transform at index 0, works out
    /// activeInHierarchy by walking up the parents, and awakes behaviours through Host when they
    /// are added to an active object or their object first becomes active. It also searches
    /// components on the object, its children and its parents, and delivers messages by name to its
    /// behaviours.
    /// </summary>
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        private Transform transformValue;
        private bool activeSelfValue = true;

        /// <summary>
        /// A plain field with no range check, while Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            transformValue = rect ? new RectTransform() : new Transform();
            transformValue.gameObject = this;
            this.components.Add(transformValue);
            Host.gameObjects.Add(this);
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform) && type != typeof(Transform))
                {
                    AddComponent(type);
                }
            }
        }

        public Transform transform
        {
            get { return transformValue; }
        }

        // The object itself, as in Unity.
        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformValue; t != null; t = t.parent)
                {
                    if (!t.gameObject.activeSelfValue)
                    {
                        return false;
                    }
                }
                return !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value || destroyed)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelfValue = value;
            HierarchyActivationChanged(was);
        }

        // Called after anything that may change activeInHierarchy (SetActive, reparenting).
        internal void HierarchyActivationChanged(bool wasActive)
        {
            bool now = activeInHierarchy;
            if (now && !wasActive)
            {
                // Only Awake is sent on activation; Unity also sends OnEnable to enabled
                // behaviours, which this stub never does.
                AwakeTree(this);
            }
            else if (!now && wasActive)
            {
                // Only coroutines are stopped here; Unity also sends OnDisable to the behaviours,
                // which this stub never sends.
                StopCoroutinesTree(this);
            }
        }

        // Parent first, then children, as Unity activates a hierarchy.
        private static void AwakeTree(GameObject go)
        {
            if (!go.activeSelfValue)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && !b.awoken && go.activeInHierarchy)
                {
                    Host.AwakeBehaviour(b);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                AwakeTree(child.gameObject);
            }
        }

        private static void StopCoroutinesTree(GameObject go)
        {
            foreach (Component c in go.components)
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null)
                {
                    b.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform.children)
            {
                StopCoroutinesTree(child.gameObject);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
            {
                if (!(transformValue is RectTransform))
                {
                    transformValue = transformValue.ReplaceWith(new RectTransform());
                    components[0] = transformValue;
                }
                return transformValue;
            }
            if (componentType == typeof(Transform))
            {
                return transformValue;
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObject = this;
            components.Add(c);
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null)
            {
                Host.behaviours.Add(b);
                if (activeInHierarchy)
                {
                    // Unity follows Awake with OnEnable for an enabled behaviour; this stub calls
                    // Awake alone.
                    Host.AwakeBehaviour(b);
                }
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T && !c.destroyed)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T && !c.destroyed)
                {
                    found.Add((T)(object)c);
                }
            }
            return found.ToArray();
        }

        // Depth first, this object first; inactive objects only with includeInactive.
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            CollectInChildren(this, includeInactive, found);
            return found.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children)
            {
                CollectInChildren(child.gameObject, includeInactive, found);
            }
        }

        // This object, then its parents (active objects only, as Unity).
        public T GetComponentInParent<T>()
        {
            for (Transform t = transformValue; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy)
                {
                    continue;
                }
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        // Calls methodName (non-public too) on every MonoBehaviour of an active object; a receiver with no
        // parameter ignores value. Nothing is sent to inactive objects.
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (Component c in components.ToArray())
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b != null && !b.destroyed && Host.Call(b, methodName, value))
                    {
                        received = true;
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        internal override void OnDestroyRequested()
        {
            destroyed = true;
            foreach (Transform child in transformValue.children.ToArray())
            {
                Destroy(child.gameObject);
            }
            foreach (Component c in components.ToArray())
            {
                c.OnDestroyRequested();
            }
            if (transformValue.parent != null)
            {
                transformValue.parent.children.Remove(transformValue);
            }
            Host.gameObjects.Remove(this);
        }
    }
}
