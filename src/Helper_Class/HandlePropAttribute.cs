using System;
using UnityEngine;

/// <summary>
/// Marks a setting of a prop (a property) that the level editor shows and edits on the prop.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class HandlePropAttribute : PropertyAttribute
{
}
