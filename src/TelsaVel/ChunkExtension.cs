using UnityEngine;

namespace TelsaVel
{
    /// <summary>
    /// Sits on a pass-through collider object and points back at the chunk it belongs to.
    /// </summary>
    public class ChunkExtension : MonoBehaviour
    {
        public Transform m_Parent;
    }
}
