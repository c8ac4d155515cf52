/*
 * Adds up frame time from Start and destroys this GameObject once the total strictly exceeds
 * m_DestroyTimer seconds.
 */
using UnityEngine;

public class TimedDestroy : MonoBehaviour {

    public float m_DestroyTimer = 2.0f;
    float m_TimeDone;

	void Start () {
        m_TimeDone = 0.0f;
	}

    void Update()
    {
        m_TimeDone += Time.deltaTime;

        if (m_TimeDone > m_DestroyTimer)
            Destroy(gameObject);
    }
}
