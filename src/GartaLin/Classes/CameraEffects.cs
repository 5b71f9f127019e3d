using UnityEngine;

namespace GartaLin.Classes
{
    /// <summary>
    /// Ночь на камере: яркость картинки.
    /// </summary>
    public class NightEffect : MonoBehaviour
    {
        /// <summary>
        /// Fields only; this class has no logic of its own.
        /// </summary>
        public Shader shader;
        public float brightness = 1f;
    }

    /// <summary>
    /// Мигание света на камере.
    /// </summary>
    public class LightBlinkEffect : MonoBehaviour
    {
    }
}
