/*
 * Base state that holds its owning GameObject and empty virtual lifecycle hooks; subclasses
 * override only the hooks they need, and owners register those hooks as state-machine callbacks.
 */
using UnityEngine;

public class State
{
    private GameObject m_Owner;

    public State(GameObject owner)
    {
        m_Owner = owner;
    }

    public GameObject Owner
    {
        get { return m_Owner; }
    }

    public virtual void OnLoad()
    {
    }

    public virtual void OnEnter()
    {
    }

    public virtual void OnFixedUpdate()
    {
    }

    public virtual void OnUpdate()
    {
    }

    public virtual void OnLateUpdate()
    {
    }

    public virtual void OnExit()
    {
    }

    public virtual void OnUnload()
    {
    }
}
