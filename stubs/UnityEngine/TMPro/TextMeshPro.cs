// Stand-in of TextMesh Pro (TMPro): texts keep their string, color and settings; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public enum TextAlignmentOptions { TopLeft = 257, Top = 258, TopRight = 260, Left = 513, Center = 514, Right = 516, BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, Midline = 4098, Justified = 4112 }
	public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16 }

	public class TMP_FontAsset : Object { public Material material; }

	public class TMP_Text : MaskableGraphic
	{
		public string m_text = "";
		public float m_fontSize = 36f;
		public TMP_FontAsset m_fontAsset;
		public Material m_fontMaterial;
		public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
		public FontStyles fontStyle;
		public bool enableAutoSizing;
		public bool richText = true;
		public bool enableWordWrapping = true;
		public float characterSpacing, lineSpacing;
		public Color faceColor = Color.white, outlineColor = Color.black;
		public float outlineWidth;
		public int maxVisibleCharacters = 99999;
		public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
		public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
		public TMP_FontAsset font { get { return m_fontAsset; } set { m_fontAsset = value; } }
		public Material fontMaterial { get { return m_fontMaterial = m_fontMaterial ?? new Material(Shader.Find("TextMeshPro/Distance Field")); } set { m_fontMaterial = value; } }
		public Material fontSharedMaterial { get { return fontMaterial; } set { fontMaterial = value; } }
		public float alpha { get { return color.a; } set { Color c = color; c.a = value; color = c; } }
		public void SetText(string sourceText) { text = sourceText; }
		public void SetText(string sourceText, float arg0) { text = sourceText.Replace("{0}", arg0.ToString()); }
		public void ForceMeshUpdate() { }
		public float preferredWidth { get { return m_text.Length * m_fontSize * 0.5f; } }
		public float preferredHeight { get { return m_fontSize; } }
		public int textInfoCharacterCount { get { return m_text.Length; } }
	}

	public class TextMeshProUGUI : TMP_Text { }
	public class TextMeshPro : TMP_Text { }
}
