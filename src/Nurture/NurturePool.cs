using UnityEngine;
using DaltaZo;

namespace Nurture
{
    /// <summary>
    /// Component exposed as NurtureSystem.m_Pool; its shown members carry no behaviour.
    /// </summary>
    public class NurturePool : MonoBehaviour
    {

        // Use this for initialization
        void Start ()
        {
        
        }
        
        // Update is called once per frame
        void Update () {
        
        }

        public void OnClick_Select()
        {
          
        }
    }
}
