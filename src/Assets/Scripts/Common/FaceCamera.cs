/*
 * Copies a camera's world rotation onto objects so they are seen face-on.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour
{
    public Camera m_Camera;
    public GameObject[] m_GameObjects;
    

    public void LookAtCamera()
    {
        if (m_Camera == null)
            return;

        // Listed objects take precedence; the holder itself turns only when the list is empty.
        if (m_GameObjects.Length > 0)
        {
            foreach (GameObject i_Obj in m_GameObjects)
            {
                i_Obj.transform.rotation = m_Camera.transform.rotation;
            }
            return;
        }
        transform.rotation = m_Camera.transform.rotation;
    }
}
