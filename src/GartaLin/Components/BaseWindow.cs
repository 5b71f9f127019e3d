/*
 * Base for UI windows that drive a CanvasGroup on the same object: Show switches the object on and
 * fades alpha from 0 to 1 over 0.2 seconds, and Hide stops the fade and switches the object off at
 * once. Subclasses that override Awake must call base.Awake, or group stays null.
 */
using uFrame.Kernel;
using UnityEngine;

namespace GartaLin.Components
{
    /// <summary>
    /// Окно или панель интерфейса: появляется из прозрачности, прячется в прозрачность.
    /// </summary>
    public class BaseWindow : uFrameComponent
    {
        protected CanvasGroup group;

        public virtual void Awake()
        {
            group = GetComponent<CanvasGroup>();
        }

        public virtual void Show()
        {
            // The object is switched on before the tween starts, and iTween then calls
            // OnAlphaUpdate by name with each new value.
            gameObject.SetActive(true);
            group.alpha = 0f;
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "onupdate", "OnAlphaUpdate", "time", 0.2f));
            group.interactable = true;
            group.blocksRaycasts = true;
        }

        public virtual void Hide()
        {
            // Stops a running fade first, so it cannot push alpha up again after the window is
            // hidden.
            iTween.Stop(gameObject);
            group.alpha = 0f;
            group.interactable = false;
            group.blocksRaycasts = false;
            gameObject.SetActive(false);
        }

        public void OnAlphaUpdate(float alpha)
        {
            group.alpha = alpha;
        }
    }
}
