using UnityEngine;

namespace GartaLin
{
    /// <summary>
    /// Точка, к которой Mover идет напрямую, без дорог.
    /// </summary>
    public class MoverTargetPosition
    {
        public Vector3 position;

        public MoverTargetPosition(Vector3 position)
        {
            this.position = position;
        }
    }
}
