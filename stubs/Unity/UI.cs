// Stand-in for UnityEngine.UI (Graphic, Image, Button) and TextMesh Pro (TMP_Text, TextMeshProUGUI, font asset, text options):
// components that keep what the mod sets; nothing is drawn. Not Unity's code.
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public Material material { get; set; }
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public enum Type { Filled = 3 }
        public enum FillMethod { Vertical = 1 }

        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; }
        public float fillAmount { get; set; } = 1f;
        public bool preserveAspect { get; set; }
        public float pixelsPerUnitMultiplier { get; set; } = 1f;
    }

    /// <summary>
    /// Button has no members here; Unity's Button is a Selectable with an onClick event.
    /// </summary>
    public class Button : MonoBehaviour { }
}

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft, Center, MidlineLeft }
    public enum TextOverflowModes { Truncate }
    public enum TextWrappingModes { NoWrap }

    public class TMP_FontAsset : ScriptableObject { }

    public class TMP_Text : Graphic
    {
        public string text { get; set; }
        public TMP_FontAsset font { get; set; }
        public Material fontSharedMaterial { get; set; }
        public float fontSize { get; set; } = 36f;
        public bool enableAutoSizing { get; set; }
        public TextAlignmentOptions alignment { get; set; }
        public TextOverflowModes overflowMode { get; set; }
        public TextWrappingModes textWrappingMode { get; set; }
        public bool richText { get; set; } = true;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
