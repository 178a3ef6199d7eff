// Stand-in for Unity's engine (UnityEngine): the host loop (Host, core part) and Time. Not the real engine; plain and small.
// Host.Frame() runs one frame of 0.02 s:
//   1. input snapshot (keys pressed this frame), Time.frameCount + 1;
//   2. fixed steps while the accumulated scaled time (0.02 * Time.timeScale a frame) allows: FixedUpdate on every
//      active enabled behaviour (Start first where due; Time.deltaTime reads Time.fixedDeltaTime), then
//      Physics2D.HostStep(Time.fixedDeltaTime);
//   3. Update (Start first where due) with Time.deltaTime = 0.02 * Time.timeScale;
//   4. due Invoke calls and coroutines; 5. Go.HostUpdate(Time.deltaTime, 0.02) (GoKit tweens).
// Behaviours awoken during a frame start in the next frame. Host.Frames(n) runs n frames.
// Host.Reset() destroys every object and restores Time, Input, Screen, Application, SystemInfo and gravity defaults.
// Host.UnloadScene() destroys every object not kept by DontDestroyOnLoad (what a scene load does).
// Messages (Awake, Start, Update, FixedUpdate, OnDestroy, SendMessage) are found by name, non-public too; the most derived
// declaration wins. Exceptions thrown by scripts propagate to the caller of Host.Frame().
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static partial class Host
    {
        internal class PendingInvoke
        {
            public MonoBehaviour owner;
            public string methodName;
            public float dueTime;
        }

        public const float FrameLength = 0.02f;
        // Tolerance for float drift when comparing accumulated times.
        private const float TimeEpsilon = 0.0001f;

        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();

        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static float fixedAccumulator;

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            Input.BeginFrame();
            Time.frameCountValue++;

            // Fixed steps; the epsilon keeps exactly one step per frame at timeScale 1 despite float drift.
            fixedAccumulator += FrameLength * Time.timeScale;
            while (Time.fixedDeltaTime > 0f && fixedAccumulator >= Time.fixedDeltaTime - TimeEpsilon)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Time.fixedTime += Time.fixedDeltaTime;
                RunMessage("FixedUpdate");
                Physics2D.HostStep(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }

            Time.frameDeltaTime = FrameLength * Time.timeScale;
            Time.frameTime += Time.frameDeltaTime;
            RunMessage("Update");
            RunInvokes();
            RunCoroutines();
            Go.HostUpdate(Time.deltaTime, FrameLength);

            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.done);
        }

        public static void Reset()
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                Object.Destroy(go);
            }
            gameObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            fixedAccumulator = 0f;
            Time.ResetDefaults();
            Input.ResetDefaults();
            Screen.ResetDefaults();
            Application.isMobilePlatform = false;
            SystemInfo.supportsAccelerometer = false;
            Physics2D.gravity = new Vector2(0f, -9.81f);
        }

        public static void UnloadScene()
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (go.transform.parent == null && !go.keepOnLoad)
                {
                    Object.Destroy(go);
                }
            }
        }

        internal static void AwakeBehaviour(MonoBehaviour b)
        {
            b.awoken = true;
            b.awakeFrame = Time.frameCount;
            Call(b, "Awake", null);
        }

        // Start (where due) then the message, on every active enabled behaviour present when the pass begins.
        private static void RunMessage(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.awoken || !b.isActiveAndEnabled)
                {
                    continue;
                }
                if (!b.started)
                {
                    if (b.awakeFrame >= Time.frameCount)
                    {
                        continue;
                    }
                    b.started = true;
                    Call(b, "Start", null);
                    if (!b.isActiveAndEnabled)
                    {
                        continue;
                    }
                }
                Call(b, message, null);
            }
        }

        private static void RunInvokes()
        {
            foreach (PendingInvoke p in invokes.ToArray())
            {
                if (p.owner.destroyed)
                {
                    invokes.Remove(p);
                }
                else if (p.dueTime <= Time.time + TimeEpsilon)
                {
                    invokes.Remove(p);
                    Call(p.owner, p.methodName, null);
                }
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.resumeAfterFrame < Time.frameCount && c.resumeAt <= Time.time + TimeEpsilon)
                {
                    Step(c);
                }
            }
        }

        // Runs a coroutine to its next yield and notes when it may resume.
        internal static void Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch
            {
                c.done = true;
                throw;
            }
            if (!more || c.done)
            {
                c.done = true;
                return;
            }
            WaitForSeconds wait = c.routine.Current as WaitForSeconds;
            c.resumeAfterFrame = Time.frameCount;
            c.resumeAt = wait != null ? Time.time + wait.seconds : 0f;
        }

        // Calls the message on b if its class declares it; returns whether it did.
        internal static bool Call(MonoBehaviour b, string methodName, object value)
        {
            MethodInfo m = FindMessage(b.GetType(), methodName);
            if (m == null)
            {
                return false;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
            try
            {
                m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return true;
        }

        // The most derived declaration named methodName with at most one parameter, cached per type.
        private static MethodInfo FindMessage(Type type, string methodName)
        {
            Dictionary<string, MethodInfo> byName;
            if (!messageCache.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo>();
                messageCache[type] = byName;
            }
            MethodInfo found;
            if (byName.TryGetValue(methodName, out found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name == methodName && m.GetParameters().Length <= 1)
                    {
                        found = m;
                        break;
                    }
                }
            }
            byName[methodName] = found;
            return found;
        }
    }

    public static class Time
    {
        internal static bool inFixedStep;
        internal static float frameTime;
        internal static float frameDeltaTime;
        internal static float fixedTime;
        internal static int frameCountValue;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        // Scaled seconds since the start; inside FixedUpdate the fixed-step time, as in Unity.
        public static float time
        {
            get { return inFixedStep ? fixedTime : frameTime; }
        }

        // Inside FixedUpdate: fixedDeltaTime; otherwise the frame length times timeScale.
        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : frameDeltaTime; }
        }

        public static int frameCount
        {
            get { return frameCountValue; }
        }

        internal static void ResetDefaults()
        {
            inFixedStep = false;
            frameTime = 0f;
            frameDeltaTime = 0f;
            fixedTime = 0f;
            frameCountValue = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
