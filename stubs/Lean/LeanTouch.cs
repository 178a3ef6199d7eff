// Stand-in for Lean Touch (touch input library): the finger events the scroll views subscribe to. Not the real library; plain and small.
using System;
using UnityEngine;

namespace Lean
{
    public class LeanFinger
    {
        public Vector2 ScreenPosition;
    }

    public static class LeanTouch
    {
        public static event Action<LeanFinger> OnFingerDown;
        public static event Action<LeanFinger> OnFingerUp;
        public static event Action<LeanFinger> OnFingerTap;

        // Stand-in only: the host raises the events with these.
        public static void RaiseFingerDown(LeanFinger finger)
        {
            OnFingerDown?.Invoke(finger);
        }

        public static void RaiseFingerUp(LeanFinger finger)
        {
            OnFingerUp?.Invoke(finger);
        }

        public static void RaiseFingerTap(LeanFinger finger)
        {
            OnFingerTap?.Invoke(finger);
        }
    }
}
