/*
 * Each Awake advances one static index shared by all instances, wrapping to 0, and sets that entry
 * of m_Colors as _MainColor on every listed material. With three colours, successive instances get
 * 0, 1, 2, 0.
 */
using UnityEngine;

public class FashionChangeColor : MonoBehaviour 
{
    public static int m_CurrentColor = -1;
    public Material[] m_Material;
	public Color[] m_Colors;

	void Awake() 
	{
		m_CurrentColor++;

        if(m_CurrentColor > m_Colors.Length - 1)
        {
            m_CurrentColor = 0;
        }
		for (int i = 0; i < m_Material.Length; i++) 
		{
			m_Material[i].SetColor("_MainColor", m_Colors[m_CurrentColor]);
		}
	}
}
