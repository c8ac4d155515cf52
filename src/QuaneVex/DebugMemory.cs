/*
 * Declares an empty MonoBehaviour with no fields or behaviour.
 */
namespace QuaneVex {
    using UnityEngine;

    public class DebugMemory : MonoBehaviour {
    }
}
