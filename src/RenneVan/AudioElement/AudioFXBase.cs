/*
 * Base for audio effect components: on Awake it caches the sibling AudioEvent, whose events
 * subclasses subscribe to.
 */
using UnityEngine;

namespace RenneVan
{
    [RequireComponent(typeof(AudioSource))]
    [RequireComponent(typeof(AudioEvent))]
    [ExecuteInEditMode]
    public class AudioFXBase : MonoBehaviour
    {
        public AudioEvent m_AudioEvent;

        /// <summary>
        /// Awake
        /// </summary>
        protected virtual void Awake()
        {
            m_AudioEvent = GetComponent<AudioEvent>();
        }
    }
}
