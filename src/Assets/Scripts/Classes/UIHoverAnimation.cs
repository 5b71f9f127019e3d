/*
 * Sets the Animator's show bool to true while the pointer is over this element and false when it
 * leaves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using uFrame.IOC;
using UnityEngine.Events;

namespace GartaLin
{
    public class UIHoverAnimation : MonoBehaviour, IPointerExitHandler, IPointerEnterHandler
    {
        

        private Animator animator;

        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            animator.SetBool("show", true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            animator.SetBool("show", false);
        }
    }
}
