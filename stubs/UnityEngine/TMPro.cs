// Stand-in for the Unity engine: TextMesh Pro's TMP_Text, with its rendered size estimated from the text.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text { get; set; } = "";

        public Color color { get; set; } = Color.white;

        public float fontSize { get; set; } = 36f;

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }

        // Nothing is meshed; the rendered size is always computed from the current text.
        public void ForceMeshUpdate()
        {
        }

        // The longest line times half the font size.
        public float renderedWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in Lines())
                {
                    if (line.Length > longest)
                    {
                        longest = line.Length;
                    }
                }
                return longest * fontSize * 0.5f;
            }
        }

        // The line count times 1.2 font sizes.
        public float renderedHeight
        {
            get { return Lines().Length * fontSize * 1.2f; }
        }

        private string[] Lines()
        {
            return string.IsNullOrEmpty(text) ? new string[0] : text.Split('\n');
        }

        internal override bool RequiresRectTransform
        {
            get { return true; }
        }

        internal override void CopyStateFrom(Component original)
        {
            base.CopyStateFrom(original);
            TMP_Text source = (TMP_Text)original;
            text = source.text;
            color = source.color;
            fontSize = source.fontSize;
        }
    }
}
