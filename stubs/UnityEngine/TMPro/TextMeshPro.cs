// Stand-in of TextMesh Pro (TMPro): texts keep their string, color and font material; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_Text : Graphic
	{
		public string m_text = "";
		public Material m_fontMaterial;
		public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
		public Material fontMaterial { get { return m_fontMaterial = m_fontMaterial ?? new Material(Shader.Find("TextMeshPro/Distance Field")); } set { m_fontMaterial = value; } }
	}

	public class TextMeshProUGUI : TMP_Text { }
	public class TextMeshPro : TMP_Text { }
}
