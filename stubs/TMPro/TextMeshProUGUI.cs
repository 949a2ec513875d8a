// Stand-in for TMPro.TextMeshProUGUI: a UI text that keeps its text and colour (rich-text tags stay in the string).
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : MaskableGraphic
    {
        string textField = "";
        public string text { get { return textField; } set { textField = value ?? ""; } }
    }
}
