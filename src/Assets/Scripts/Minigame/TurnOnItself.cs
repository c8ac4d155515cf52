/*
 * Spins its object about its own up axis at 120 degrees per second, independent of frame rate.
 */
using UnityEngine;

public class TurnOnItself : MonoBehaviour
{
    private void Update()
    {
        transform.Rotate(Vector3.up * 120.0f * Time.deltaTime);
    }
}
