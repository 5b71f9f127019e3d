/*
 * A single map hint panel reached through the static instance. Awake sets that instance and then
 * hides the panel. ShowHint activates the panel, moves it to the given position and writes both
 * texts; HideHint only deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Services
{
    /// <summary>
    /// Подсказка на карте: заголовок и описание у точки.
    /// </summary>
    public class UIMapHint : MonoBehaviour
    {
        public static UIMapHint instance;

        public Text headerText;
        public Text descriptionText;

        public void Awake()
        {
            instance = this;
            gameObject.SetActive(false);
        }

        public void ShowHint(Vector3 position, string header, string description)
        {
            gameObject.SetActive(true);
            transform.position = position;
            headerText.text = header;
            descriptionText.text = description;
        }

        public void HideHint()
        {
            gameObject.SetActive(false);
        }
    }
}
