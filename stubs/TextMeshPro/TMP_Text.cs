// Stand-in for TextMeshPro's TMPro.TMP_Text and TextMeshProUGUI: text with its font, size, colour and alignment.
// Nothing is drawn; preferredWidth/preferredHeight are estimated: each character half the font size wide
// (the longest line counts), each line as tall as the font size. Rich-text tags are not counted when richText is on.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264,
        Left = 513, Center = 514, Right = 516, Justified = 520,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032,
        BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052,
        MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100,
        CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        private static readonly Regex s_Tags = new Regex("<[^<>]*>");

        private string m_Text = string.Empty;
        private TMP_FontAsset m_Font;
        private float m_FontSize = 36f;

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? string.Empty;
        }

        public TMP_FontAsset font
        {
            get => m_Font;
            set => m_Font = value;
        }

        public float fontSize
        {
            get => m_FontSize;
            set => m_FontSize = value;
        }

        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;

        public bool richText { get; set; } = true;

        public float alpha
        {
            get => color.a;
            set { Color c = color; c.a = value; color = c; }
        }

        private string[] VisibleLines()
        {
            string s = richText ? s_Tags.Replace(m_Text, string.Empty) : m_Text;
            return s.Replace("\r", string.Empty).Split('\n');
        }

        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (var line in VisibleLines()) if (line.Length > longest) longest = line.Length;
                return longest * m_FontSize * 0.5f;
            }
        }

        public float preferredHeight => m_Text.Length == 0 ? 0f : VisibleLines().Length * m_FontSize;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
