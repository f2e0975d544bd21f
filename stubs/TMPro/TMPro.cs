// Stand-in for TextMesh Pro (TMPro): text components and an input field that hold their text and
// style; nothing is drawn.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft, Left, Center, Right, MidlineLeft }

    public class TMP_FontAsset : ScriptableObject { }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; } = 36f;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public Vector4 margin { get; set; }
        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }

        // No glyphs are laid out: the width is estimated as half the font size per visible character
        // of the longest line (rich-text tags removed), plus the left and right margins.
        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (var line in Regex.Replace(m_text, "<[^>]*>", "").Split('\n')) longest = Math.Max(longest, line.Length);
                return longest * fontSize * 0.5f + margin.x + margin.z;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }
}
