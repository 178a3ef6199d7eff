// Stand-in for TextMesh Pro (TMPro): TextMeshProUGUI, a UI text. Not the real library; plain and small. Nothing is drawn.

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text { get; set; } = string.Empty;
    }
}
