using UnityEngine;

namespace GartaLin
{
    /// <summary>
    /// Коллайдер, нажатие на который InputService отдает объекту parent.
    /// </summary>
    public class ProxyCollider : MonoBehaviour
    {
        /// <summary>
        /// Set in the inspector; the object pressed is not the one that receives the press.
        /// </summary>
        public GameObject parent;
    }
}
