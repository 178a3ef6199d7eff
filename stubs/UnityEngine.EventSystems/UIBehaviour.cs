// Stand-in for Unity's UI event system (UnityEngine.EventSystems): UIBehaviour, the base of UI components. Not the real engine; plain and small.

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
