/*
 * Makes interaction buttons by cloning a hidden template. Each copy is placed under the template's
 * parent at the catcher target's hint position and is bound to that target.
 */
using UnityEngine;
using GartaLin.Classes;
using GartaLin.Components;
using uFrame.Kernel;

namespace GartaLin.Services
{
    public class InteractButtonService : SystemServiceMonoBehavior
    {
        /// <summary>
        /// Template that Setup hides and GetButtonInstance clones; it must be assigned before Setup
        /// runs.
        /// </summary>
        public UIInteractButton original;

        #region Setup
        /// <summary>
        /// Инициализация
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            // Выключим инстанс
            original.gameObject.SetActive(false);
        }
        #endregion

        #region Экземпляры интерактивных кнопок
        /// <summary>
        /// Получение экземпляра интерактивной кнопки
        /// </summary>
        public UIInteractButton GetButtonInstance(CatcherEntity target)
        {
            GameObject go = GameObject.Instantiate(original.gameObject);
            // Reparenting this way keeps the world scale, so the local scale is reset to one
            // afterwards. The position is then set in world space from the target.
            go.transform.parent = original.transform.parent;
            go.SetActive(true);
            go.transform.localScale = Vector3.one;
            go.transform.position = target.GetHintPosition();
            UIInteractButton button = go.GetComponent<UIInteractButton>();
            button.target = target;
            return button;
        }
        #endregion        
    }
}
