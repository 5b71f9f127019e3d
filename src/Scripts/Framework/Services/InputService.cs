using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using GartaLin.Components;
using uFrame.Kernel;

namespace GartaLin
{
    /// <summary>
    /// Input is routed by a stack of frame names. Only the top frame receives input, and callers
    /// passing no frame receive it only when the stack is empty.
    /// </summary>
    public class InputService : SystemServiceMonoBehavior
    {
        /// <summary>
        /// Накопленное время, проведенное в Update после загрузки ядра.
        /// </summary>
        float noInputTimeout;

        /// <summary>
        /// Здесь хранится ссылка на объект который мы нашли при Update. Используется чтобы вызывать OnInputExit
        ///  </summary>
        GameObject currentObject;

        private Stack<string> frameStack = new Stack<string>();

        public GameObject filter;

        #region Setup
        public override void Setup()
        {
            base.Setup();

            // Every Setup starts with an empty stack, so no pause state is left over.
            frameStack.Clear();
        }
        #endregion

        #region GetCurrentFrame
        /// <summary>
        /// Получить имя активного фрейма
        /// </summary>
        /// <returns>Имя активного фрейма</returns>
        public string GetCurrentFrame()
        {
            if (frameStack.Count > 0)
            {
                return frameStack.Peek();
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region Push
        /// <summary>
        /// Добавляет имя фрейма в память.
        /// </summary>
        /// <param name="frame">Имя фрейма</param>
        public void Push(string frame)
        {
            // The same name pushed twice stays twice and needs two Pop calls. A null frame is
            // stacked but publishes no pause.
            frameStack.Push(frame);

            // Отправляем сообщение о том что поставили игру на паузу в случае если
            // это не фрейм победы
            if (!(frame == "ui-win" || frame == "ui-win-panel") && frame != null)
            {
                uFrameKernel.Instance.Publish(new PauseEvent() { flag = true });   
            }
        }
        #endregion

        #region Pop
        /// <summary>
        /// Удаление фрейма.
        /// </summary>
        public void Pop()
        {
            // Pop on an empty stack removes nothing, but it still publishes the unpause event.
            if (frameStack.Count > 0)
            {
                frameStack.Pop();
            }

            // Если фреймов не осталось или активным остался фрейм победы,
            // рассылаем сообщение о снятии паузы
            if (GetCurrentFrame() == null ||
                GetCurrentFrame() == "ui-win" || GetCurrentFrame() == "ui-win-panel")
            {
                uFrameKernel.Instance.Publish(new PauseEvent() { flag = false });
            }
        }
        #endregion

        #region GetInputDown
        /// <summary>
        /// Проверяет нажали ли мы на экран.
        /// </summary>
        /// <param name="frame">Имя фрейма</param>
        /// <param name="inputType">Тип нажатия</param>
        /// <returns>true, если фрейм активен и кнопка была нажата в этом кадре</returns>
        public bool GetInputDown(string frame = null, eInputType inputType = eInputType.NORMAL)
        {
            // No frame name matches only an empty stack, and a name matches only the top frame.
            // For example, with "dialogue" on top, GetInputDown("dialogue") can be true but
            // GetInputDown() is false. inputType is cast to the mouse button index.
            return (frameStack.Count == 0 && frame == null || (frameStack.Count > 0 && frame == frameStack.Peek())) && Input.GetMouseButtonDown((int)inputType);
        }
        #endregion

        #region GetIsInputDown
        /// <summary>
        /// Проверяет нажали ли мы на экран.
        /// </summary>
        /// <param name="frame">Имя фрейма</param>
        /// <param name="inputType">Тип нажатия</param>
        /// <returns>true, если фрейм активен и кнопка удерживается</returns>
        public bool GetIsInputDown(string frame = null, eInputType inputType = eInputType.NORMAL)
        {
            return (frameStack.Count == 0 && frame == null || (frameStack.Count > 0 && frame == frameStack.Peek())) && Input.GetMouseButton((int)inputType);
        }
        #endregion

        #region GetPointerPosition
        /// <summary>
        /// Позиция указателя
        /// </summary>
        /// <returns>Позиция указателя</returns>
        public Vector3 GetPointerPosition()
        {
            // z is set to 0 so the point lies on the 2D plane used by the raycasts.
            Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            position.z = 0;
            return position;
        }
        #endregion

        #region IsObjectAllowed
        /// <summary>
        /// Проверяет проходит ли объект фильтр
        /// </summary>
        /// <param name="obj">Объект</param>
        /// <returns>true - объект проходит фильтр, false - объект не проходит фильтр</returns>
        public bool IsObjectAllowed(GameObject obj)
        {
            // A null filter allows every object; otherwise exactly one object passes.
            return filter == null || filter == obj;
        }
        #endregion

        #region Update
        /// <summary>
        /// Основной цикл обработки ввода.
        /// В обработке, сначала проверяем нажатие клавишы мыши или тача,
        ///     после чего проверяем находится ли под мышью/пальцем объект
        /// </summary>
        public void Update()
        {
            if (uFrameKernel.IsKernelLoaded)
            {
                // Проверяем основное нажатие
                if (GetInputDown(inputType: eInputType.NORMAL))
                {
                    GameObject target = GetObjectUnderMouse();
                    if (target != null && IsObjectAllowed(target))
                    {
                        InputHitObjectEvent evt = new InputHitObjectEvent();
                        evt.gameObject = target;
                        evt.inputType = eInputType.NORMAL;
                        Publish(evt);                        
                        // Subscribers get the event before the object's own OnInputDown.
                        target.SendMessage("OnInputDown", SendMessageOptions.DontRequireReceiver);
                    }
                    else
                    {
                        InputHitEmptyEvent evt = new InputHitEmptyEvent();
                        evt.inputType = eInputType.NORMAL;
                        Publish(evt);
                    }
                }

                // Проверяем альтернативное нажатие
                if (GetInputDown(inputType: eInputType.ALTERNATE))
                {
                    GameObject target = GetObjectUnderMouse();
                    if (target != null && IsObjectAllowed(target))
                    {
                        InputHitObjectEvent evt = new InputHitObjectEvent();
                        evt.gameObject = target;
                        evt.inputType = eInputType.ALTERNATE;
                        Publish(evt);
                        target.SendMessage("OnInputDownAlternate", SendMessageOptions.DontRequireReceiver);
                    }
                    else
                    {
                        InputHitEmptyEvent evt = new InputHitEmptyEvent();
                        evt.inputType = eInputType.ALTERNATE;
                        Publish(evt);
                    }
                }

                GameObject newObj = null;
                // Проверяем, есть ли под мышью/пальцем объект, если нет активных фреймов.
                if (frameStack.Count == 0)
                {
                    // While any frame is active, newObj stays null, so the hovered object gets
                    // OnInputExit.
                    newObj = GetObjectUnderMouse();
                }

                // Проверяем,что наш кешированный объект не равен захваченному, в этом случае мы вызываем Exit на старом объекте и Enter на новом.
                if (newObj != currentObject)
                {
                    if (currentObject != null)
                    {
                        currentObject.SendMessage("OnInputExit", SendMessageOptions.DontRequireReceiver);
                    } 

                    currentObject = newObj;

                    // Проверяем еще раз захваченный объект
                    // наш объект теперь поле установлено на новый объект которые мы нашли или на null если не нашли ничего
                    if (currentObject != null && IsObjectAllowed(currentObject))
                    {
                        currentObject.SendMessage("OnInputEnter", SendMessageOptions.DontRequireReceiver);
                    }
                }

                // Накапливаем время.
                noInputTimeout += Time.deltaTime;
            }
        }
        #endregion

        #region GetObjectUnder
        /// <summary>
        /// Кидает луч в мир и возвращает объект который был под лучом
        /// </summary>
        /// <param name="position">Позиция курсора</param>
        /// <returns>Объект под курсором</returns>
        public GameObject GetObjectUnder(Vector3 position)
        {
            if (Camera.main != null)
            {
                // A zero-length cast with no direction tests just the point. position must already
                // be in world coordinates.
                RaycastHit2D hit = Physics2D.Raycast(position, Vector2.zero, 0f);

                if (hit.transform != null)
                {
                    ProxyCollider proxyComp = hit.transform.gameObject.GetComponent<ProxyCollider>();
                    if (proxyComp != null)
                    {
                        // A ProxyCollider reports its parent as the hit object instead of itself.
                        return proxyComp.parent;
                    }
                    return hit.transform.gameObject;
                }
            }

            return null;
        }
        #endregion

        #region GetObjectUnderMouse
        /// <summary>
        /// Получает объект под курсором
        /// </summary>
        /// <returns>объект под курсором</returns>
        public GameObject GetObjectUnderMouse()
        {
            if (Camera.main != null)
            {
                // сначала проверяем пал ли cursor в GUI элемент
                PointerEventData pointer = new PointerEventData(EventSystem.current);
                pointer.position = Input.mousePosition;
                List<RaycastResult> guiCollisionResults = new List<RaycastResult>();
                EventSystem.current.RaycastAll(pointer, guiCollisionResults);


                for (int i = 0; i < guiCollisionResults.Count; i++)
                {
                    // Only UI elements tagged RaycastBlock hide world objects beneath the cursor.
                    // Other UI does not.
                    if (guiCollisionResults[i].gameObject.CompareTag("RaycastBlock"))
                    {
                        return null;
                    }
                }

                Vector3 pos = Input.mousePosition;
                RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 0f);

                if (hit.transform != null)
                {
                    ProxyCollider proxyComp = hit.transform.gameObject.GetComponent<ProxyCollider>();
                    if (proxyComp != null)
                    {
                        return proxyComp.parent;
                    }
                    return hit.transform.gameObject;
                }
            }

            return null;
        }
        #endregion
    }
}
