using UnityEngine;

namespace GartaLin
{
    /// <summary>
    /// Сообщение об ошибке без остановки игры.
    /// </summary>
    public class SilentAssert
    {
        public static void Log(string message)
        {
            Debug.Log("[assert] " + message);
        }
    }
}
