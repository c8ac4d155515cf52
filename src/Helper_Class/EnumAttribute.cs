using System;
using UnityEngine;

/// <summary>
/// Marks a string field whose value is a name of the given enum (the inspector shows the enum's names).
/// i_AllowEmpty lets the field stay i_EmptyValue.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class EnumAttribute : PropertyAttribute
{
	#region Members
	public Type m_EnumType;
	public bool m_AllowEmpty;
	public string m_EmptyValue;
	#endregion

	public EnumAttribute(Type i_EnumType, bool i_AllowEmpty = false, string i_EmptyValue = "")
	{
		m_EnumType = i_EnumType;
		m_AllowEmpty = i_AllowEmpty;
		m_EmptyValue = i_EmptyValue;
	}
}
