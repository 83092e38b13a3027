// Stand-in for TextMesh Pro (TMPro), which is not available here: text components that hold their text and colour.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft = 257, Top = 258, Center = 514, Left = 513, Right = 516, BottomLeft = 1025, Midline = 4098 }
    public class TMP_FontAsset : ScriptableObject { }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        public TMP_FontAsset font;
        public float fontSize = 36;
        public bool enableAutoSizing, richText = true, enableWordWrapping = true;
        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
        public int maxVisibleCharacters = 99999;
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public void SetText(string value) => text = value;
        public void SetText(string format, float arg0) => text = format.Replace("{0}", arg0.ToString());
        /// <summary>
        /// Estimated as character count × fontSize × 0.6, with rich-text tags counted too; TextMesh
        /// Pro measures the laid-out glyphs of the font.
        /// </summary>
        public float preferredWidth => (m_text ?? "").Length * fontSize * 0.6f;
        public float preferredHeight => fontSize * 1.2f * (1 + (m_text ?? "").Split('\n').Length - 1);
        public void ForceMeshUpdate() { }
        public TMP_TextInfo textInfo => new TMP_TextInfo { characterCount = (m_text ?? "").Length };
    }
    public class TMP_TextInfo { public int characterCount; }
    public class TextMeshPro : TMP_Text
    {
        public int sortingOrder { get => renderer.sortingOrder; set => renderer.sortingOrder = value; }
        public Renderer renderer => GetComponent<MeshRenderer>() ?? gameObject.AddComponent<MeshRenderer>();
    }
    public class TextMeshProUGUI : TMP_Text { }
}
