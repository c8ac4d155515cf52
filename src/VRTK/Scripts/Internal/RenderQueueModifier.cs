/*
 * On each enable, gives every renderer in each group that group's m_Value as its render queue.
 */
using System;
using UnityEngine;

public class RenderQueueModifier : MonoBehaviour {

    [Serializable]
    public class RenderersList {
        public int m_Value;
        public Renderer[] m_Renderers;
    }

    public RenderersList[] m_RenderersLists;

    private void OnEnable() {
        foreach (RenderersList list in m_RenderersLists) {
            foreach (Renderer renderer in list.m_Renderers)
            {
                // Reading renderer.material gives this renderer its own material instance, so the
                // shared material is not changed.
                renderer.material.renderQueue = list.m_Value;
            }
        }
    }
}
