using UnityEngine;

namespace GartaLin
{
    /// <summary>
    /// Тип нажатия: номер кнопки мыши (NORMAL - левая, ALTERNATE - правая).
    /// </summary>
    public enum eInputType
    {
        NORMAL = 0,
        ALTERNATE = 1
    }

    public class InputHitObjectEvent
    {
        public GameObject gameObject;
        public eInputType inputType;
    }

    public class InputHitEmptyEvent
    {
        public eInputType inputType;
    }

    /// <summary>
    /// Игра встала на паузу (flag = true) или продолжилась.
    /// </summary>
    public class PauseEvent
    {
        public bool flag;
    }
}
