using UnityEngine;

namespace BE
{
	/// <summary>Helpers of the BE kit.</summary>
	public static class BEUtil
	{
		/// <summary>
		/// Sets the colour i_ColorName of the materials of the object's renderers (and of its children's when i_Children)
		/// to i_Highlight when i_On, else back to i_Original.
		/// </summary>
		public static void SetHighlight(bool i_On, GameObject i_Object, string i_ColorName, bool i_Children, Color i_Original, Color i_Highlight)
		{
			Renderer[] l_Renderers = i_Children ? i_Object.GetComponentsInChildren<Renderer>(true) : i_Object.GetComponents<Renderer>();
			foreach (Renderer l_Renderer in l_Renderers)
			{
				foreach (Material l_Material in l_Renderer.materials)
				{
					l_Material.SetColor(i_ColorName, i_On ? i_Highlight : i_Original);
				}
			}
		}
	}
}
