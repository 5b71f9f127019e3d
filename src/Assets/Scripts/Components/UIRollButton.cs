/*
 * A Button that also exposes whether it is being held down. isPressed is true from pointer down
 * until pointer up, for code that polls it each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace GartaLin.Components
{
    public class UIRollButton : Button
    {
        public bool isPressed = false;

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);

            isPressed = true;
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);

            isPressed = false;
        }
    }
}
