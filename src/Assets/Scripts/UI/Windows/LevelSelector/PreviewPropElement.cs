/*
 * Shows one preview prop as an icon with its count written as a plain integer.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PreviewPropElement : MonoBehaviour
{
	public Image m_Icon;
	public TextMeshProUGUI m_Count;

	public void SetElement( Sprite i_Icon , int i_Count )
	{
		m_Icon.sprite = i_Icon;
		m_Count.text = i_Count.ToString();
	}
}
