// Stand-in for Unity's engine (UnityEngine): Component, Behaviour, MonoBehaviour, coroutines and Invoke.
// Not the real engine; plain and small.
// Coroutines run to their first yield at once, then resume after Update each frame: `yield return null` next
// frame, `yield return new WaitForSeconds(t)` once t seconds of scaled time have passed. They stop when their
// object becomes inactive or the behaviour is destroyed. Invoke(name, t) calls the method t scaled seconds later.
// Destroy sends OnDestroy to a behaviour that was awoken.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        // The object's own field; scripts may hide `gameObject` with `new`, the stand-in never goes through that.
        internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
            internal set { owner = value; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return owner.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return owner.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return owner.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName)
        {
            owner.SendMessage(methodName);
        }

        internal override void OnDestroyRequested()
        {
            if (this is Transform && !owner.destroyed)
            {
                // Unity refuses to destroy a Transform on its own.
                return;
            }
            destroyed = true;
            owner.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        private bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set { enabledValue = value; }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledValue && !destroyed && owner.activeInHierarchy; }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        // Scaled Time.time at which the routine may resume.
        internal float resumeAt;
        // Frame after which the routine may resume (yield null: the next frame).
        internal int resumeAfterFrame;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        // Time.frameCount when Awake ran; Start waits for a later frame.
        internal int awakeFrame;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine();
            c.owner = this;
            c.routine = routine;
            Host.coroutines.Add(c);
            Host.Step(c);
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Host.coroutines)
            {
                if (ReferenceEquals(c.owner, this) && c.routine == routine)
                {
                    c.done = true;
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Host.coroutines)
            {
                if (ReferenceEquals(c.owner, this))
                {
                    c.done = true;
                }
            }
        }

        public void Invoke(string methodName, float time)
        {
            Host.invokes.Add(new Host.PendingInvoke { owner = this, methodName = methodName, dueTime = Time.time + Mathf.Max(0f, time) });
        }

        internal override void OnDestroyRequested()
        {
            StopAllCoroutines();
            if (awoken)
            {
                Host.Call(this, "OnDestroy", null);
            }
            base.OnDestroyRequested();
        }
    }
}
