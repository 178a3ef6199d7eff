// Stand-in for Unity's engine (UnityEngine): contacts the host delivers (part of Host). Not the real engine; plain and small.
// Host.Enter/Exit(a, b) send OnTriggerEnter2D/Exit2D to the scripts on both objects: a's object
// gets b, b's object gets a. Nothing is sent unless both colliders are enabled on objects active in hierarchy.

namespace UnityEngine
{
    public static partial class Host
    {
        public static void Enter(Collider2D a, Collider2D b)
        {
            Contact("OnTriggerEnter2D", a, b);
        }

        public static void Exit(Collider2D a, Collider2D b)
        {
            Contact("OnTriggerExit2D", a, b);
        }

        private static void Contact(string message, Collider2D a, Collider2D b)
        {
            if (!a.enabled || !b.enabled || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
            b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
        }
    }
}
