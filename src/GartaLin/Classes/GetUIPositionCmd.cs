using UnityEngine;

namespace GartaLin.Classes
{
    /// <summary>
    /// Где на экране элемент интерфейса: отвечает тот, кто его показывает.
    /// </summary>
    public class GetUIPositionCmd
    {
        public enum eElementType
        {
            DAYTIME,
            LEVELTIME,
            SCORE,
            SPELL
        }

        public eElementType elementType;
        public Vector3 result;
    }
}
