/*
 * Waits for the longest-running particle system under this object to stop, then invokes the
 * optional m_OnDestruction callback and either deactivates the object or, when m_DestroyObject is
 * set, destroys it.
 */
using UnityEngine;

public class AutoDestructFX : MonoBehaviour
{
    public delegate void OnDestruction();
    public bool m_DestroyObject = false;
    private ParticleSystem m_Destroyer;
    public OnDestruction m_OnDestruction;

    void Start()
    {
        float maxDuration = 0.0f;
        ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem system in particles)
        {
            // The strict comparison keeps the first of equally long systems; with no systems, or
            // only zero-length ones, m_Destroyer stays null and Update never acts.
            if (system.duration > maxDuration)
            {
                maxDuration = system.duration;
                m_Destroyer = system;
            }
        }
    }

	void Update()
    {
        if (m_Destroyer != null && m_Destroyer.IsAlive() == false)
        {
            if (m_OnDestruction != null)
                m_OnDestruction();

            if (m_DestroyObject == false)
                gameObject.SetActive(false);
            else
                Destroy(gameObject);
        }
    }
}
