/*
 * Prepares a scene item for display as an icon and switches its rendering between grey and normal.
 * AddInIcon relayers, reparents and repositions it; Desaturate and Normal set the same shader
 * float to 1 or 0.
 */
using UnityEngine;
[System.Serializable]
public class ItemIconInfo
{
    public Vector3 m_Offset;
    public Vector3 m_Rotation;
    public Vector3 m_Scale;
}

public class GameItem : MonoBehaviour
{
    public ItemIconInfo m_ItemIconInfo;
    public void AddInIcon(Transform i_Parent)
    {
        // The layer is set on the item and on every descendant, since a layer set on a parent does
        // not pass to its children.
        SetLayerRecursive(transform, LayerMask.NameToLayer("UI"));
        transform.SetParent(i_Parent);
        // These values are local, so they are measured in the new parent's space.
        transform.localPosition = m_ItemIconInfo.m_Offset;
        transform.localEulerAngles = m_ItemIconInfo.m_Rotation;
        transform.localScale = m_ItemIconInfo.m_Scale;
    }
    protected void SetLayerRecursive(Transform i_GO, int i_Layer)
    {
        i_GO.gameObject.layer = i_Layer;
        foreach (Transform t in i_GO)
        {
            SetLayerRecursive(t, i_Layer);
        }
    }

    public void Remove()
    {
        Destroy(gameObject);
    }

    public void Desaturate()
    {
        Renderer[] tblRendereres = GetComponentsInChildren<Renderer>();
        foreach (Renderer tmpRenderer in tblRendereres)
        {
            for (int i = 0; i < tmpRenderer.materials.Length; i++)
            {
                tmpRenderer.materials[i].SetFloat("_Desaturated", 1.0f);
            }
        }
    }

    public void Normal()
    {
        Renderer[] tblRendereres = GetComponentsInChildren<Renderer>();
        foreach (Renderer tmpRenderer in tblRendereres)
        {
            for (int i = 0; i < tmpRenderer.materials.Length; i++)
            {
                tmpRenderer.materials[i].SetFloat("_Desaturated", 0.0f);
            }
        }
    }
}
