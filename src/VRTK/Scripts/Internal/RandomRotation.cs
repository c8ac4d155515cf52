/*
 * Each time the object is enabled, it sets a new random local rotation, with each selected axis
 * drawn from -m_RotationRange to m_RotationRange degrees.
 */
using System;
using UnityEngine;

public class RandomRotation : MonoBehaviour {

    public float m_RotationRange;
    public bool m_RandomRotX;
    public bool m_RandomRotY;
    public bool m_RandomRotZ;

    /// <summary>
    /// An axis whose flag is off keeps its last value, which is zero until that axis is first
    /// drawn.
    /// </summary>
    private float m_ValueX;
    private float m_ValueY;
    private float m_ValueZ;
    private Transform m_Transform;

    private void Awake() {
        m_Transform = gameObject.transform;
    }

    private void OnEnable() {
        if (m_RandomRotX) {
            m_ValueX = UnityEngine.Random.Range(-m_RotationRange, m_RotationRange);
        }

        if (m_RandomRotY) {
            m_ValueY = UnityEngine.Random.Range(-m_RotationRange, m_RotationRange);
        }

        if (m_RandomRotZ) {
            m_ValueZ = UnityEngine.Random.Range(-m_RotationRange, m_RotationRange);
        }

        // With range 30 and only Y selected, the result is (0, y, 0) for some y in [-30, 30].
        m_Transform.localRotation = Quaternion.Euler(m_ValueX, m_ValueY, m_ValueZ);
    }
}
