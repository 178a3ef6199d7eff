// Stand-in for outside namespaces the scripts name only in usings (DOTween, RTLTMPro, ArabicSupport, CE utils,
// Unity's Purchasing, Assertions and SceneManagement). A using needs the namespace to exist, so each holds one
// unused placeholder type and nothing else.
namespace DG.Tweening
{
    internal static class NamespacePlaceholder { }
}

namespace RTLTMPro
{
    internal static class NamespacePlaceholder { }
}

namespace ArabicSupport
{
    internal static class NamespacePlaceholder { }
}

namespace CE.Utils
{
    internal static class NamespacePlaceholder { }
}

namespace CE.Utils.EditorUtils
{
    internal static class NamespacePlaceholder { }
}

namespace UnityEngine.Purchasing
{
    internal static class NamespacePlaceholder { }
}

namespace UnityEngine.Assertions
{
    internal static class NamespacePlaceholder { }
}

namespace UnityEngine.SceneManagement
{
    internal static class NamespacePlaceholder { }
}
