/*
 * Window that only exposes a root object for trail effects in the inspector.
 */
using DaltaZo;
using UnityEngine;

public class FxTrailWindow : Window
{
    [Header("FxTrail Window")]
    public GameObject m_UIFxTrailRoot = null;
}
