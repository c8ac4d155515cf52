/*
 * Places one cosmetic item on a character. AddInBone parents the item to a given transform and
 * applies the offset, rotation, scale and animator blend stored for the given pet in m_PosInfos.
 * GetPartByName searches a transform hierarchy by name.
 */
using UnityEngine;
using System.Collections.Generic;

public class Fashion : MonoBehaviour
{
    /// <summary>
    /// Placement for one pet. m_PetID is compared with the pet string passed to AddInBone.
    /// </summary>
    [System.Serializable]
	public class PosInfo
	{
		public string       m_Bone;
		public string       m_PetID;
		public Vector3		m_Position = Vector3.zero;
		public Vector3		m_Rotation = Vector3.zero;
		public Vector3		m_Scale = Vector3.one;
        public float        m_AnimatorBlend;
	};

	[HideInInspector]
	public Transform m_Transform;
	public List<PosInfo> m_PosInfos = new List<PosInfo>();

	void Awake()
	{
		m_Transform = transform;
	}

	public void AddInBone(Transform i_Parent, string i_Pet)
	{
		m_Transform.SetParent(i_Parent);

		// The last matching entry wins. With no match, a fresh PosInfo gives zero offset and
		// rotation, unit scale and blend 0.
		PosInfo findedInfo = null;

		foreach (PosInfo element in m_PosInfos)
		{
			if(element.m_PetID == i_Pet)
			{
				findedInfo = element;
			}
		}
        if (findedInfo == null)
        {
            findedInfo = new PosInfo();
        }
		m_Transform.localPosition = findedInfo.m_Position;
		m_Transform.localEulerAngles = findedInfo.m_Rotation;
		m_Transform.localScale = findedInfo.m_Scale;

        Animator anim = m_Transform.gameObject.GetComponent<Animator>();
        if (anim != null)
        {
            anim.SetFloat("Blend", findedInfo.m_AnimatorBlend);
        }
	}

	public void Remove()
	{
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Breadth-first search that checks _part itself first, so it returns the shallowest match, or
	/// null if no descendant has the name.
	/// </summary>
	public Transform GetPartByName(Transform _part, string i_Name)
	{
		List<Transform> _parts = new List<Transform>();
		
		_parts.Add(_part.transform);
		while(_parts.Count != 0)
		{
			Transform _currentPart = _parts[0];
			if(_currentPart.gameObject.name == i_Name)
			{
				return _currentPart;
			}

			for(int i = 0; i < _currentPart.childCount; i++)
			{
				_parts.Add(_currentPart.GetChild(i));
			}
			_parts.Remove(_currentPart);
		}
		return null;
    }
}
