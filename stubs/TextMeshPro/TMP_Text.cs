// Stand-in for TextMeshPro's TMPro.TMP_Text and TextMeshProUGUI: text with its font, size, colour and alignment.
// Nothing is drawn; preferredWidth is estimated: each character half the font size wide (the longest line counts).
// Rich-text tags are not counted when richText is on.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Left = 513, Center = 514, Right = 516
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
    }

    public class TextMeshProUGUI : TMP_Text { }
}
