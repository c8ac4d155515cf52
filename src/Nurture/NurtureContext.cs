using UnityEngine;

namespace Nurture
{
    /// <summary>
    /// Holds the character that NurtureSystem instantiates and assigns during its Start.
    /// </summary>
    public class NurtureContext : MonoBehaviour
    {
        public NurtureCharacter m_Character;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
