using System;
using UnityEngine;

/// <summary>
/// Marks a string field that names a parameter of an Animator: the Animator field named i_AnimatorField, or the object's own.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class AnimatorParameterAttribute : PropertyAttribute
{
	#region Members
	public string m_AnimatorField;
	#endregion

	public AnimatorParameterAttribute()
	{
		m_AnimatorField = string.Empty;
	}

	/// <summary>
	/// i_AnimatorField names a field on the same object that holds the Animator.
	/// </summary>
	public AnimatorParameterAttribute(string i_AnimatorField)
	{
		m_AnimatorField = i_AnimatorField;
	}
}
