/*
 * Foundation variant that delivers each produced resource by parachute. Spawn creates the resource
 * hidden and starts a drop coroutine. After a one-second parachute animation, the resource appears
 * and the state becomes FULL. Update watches for the resource being deactivated, then marks the
 * foundation EMPTY and fades the parachute out.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using uFrame.Kernel;
using UniRx;
using GartaLin.Services;

namespace GartaLin.Classes
{
    public class RadioTowerFoundation : Foundation
    {
        public GameObject parachute;

        private SpriteRenderer parachuteRenderer;
        private Animator parachuteAnimator;
        /// <summary>
        /// Starts at FULL, the enum's first value, so isEmpty reports false until a dropped
        /// resource has been taken.
        /// </summary>
        private eState state;

        private GameObject producedResource;

        //сбрасывание ресурсов
        //флаг состояния
        //состояния: спавн объекто и парашюта, падение парашюта, постепенно спускается и исчезает     
        private enum eState
        {
            FULL,
            EMPTY,
            DROPPING
        }

        public override void Awake()
        {
            base.Awake();

            parachuteAnimator = parachute.GetComponent<Animator>();
            parachuteRenderer = parachute.GetComponent<SpriteRenderer>();

            parachuteRenderer.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        }

        public override bool isEmpty()
        {
            return state == eState.EMPTY;
        }

        public override GameObject Spawn(Resource.eType type, int count)
        {
            // DROPPING keeps Update from treating the still inactive resource as already
            // collected.
            state = eState.DROPPING;

            producedResource = base.Spawn(type, count);
            // The returned object stays inactive for about a second, until Drop activates it.
            producedResource.SetActive(false);

            //запускает анимацию парашюта
            StartCoroutine(Drop());

            return producedResource;
        }
        private IEnumerator Drop()
        {
            yield return null;

            SoundManager.GetInstance().PlaySound("parachute");

            //Sorting layer on top
            parachuteRenderer.sortingLayerName = "Default+1";
            //Show parachutes
            parachuteRenderer.color = Color.white;

            parachuteAnimator.SetTrigger("drop");

            // The fixed one-second wait stands in for the drop animation's length. After it, the
            // parachute goes back to the Default sorting layer.
            yield return new WaitForSeconds(1); // duration of drop animation

            //Sorting layer 
            parachuteRenderer.sortingLayerName = "Default";

            producedResource.SetActive(true);
            state = eState.FULL;
        }
        public void Update()
        {
            //когда предмет забрали - убрать парашют
            if (state == eState.FULL && producedResource != null && !producedResource.activeSelf)
            {
                // Deactivation of the resource object is taken as its pickup. Switching to EMPTY
                // first makes this branch run only once per drop.
                state = eState.EMPTY;

                StartCoroutine(FadeParachute(0.0f));
            }
        }
        /// <summary>
        /// Lerps alpha from its current value to the target over about one second of frame time. It
        /// then sets the exact target, because the loop can stop short of it.
        /// </summary>
        private IEnumerator FadeParachute(float alpha)
        {
            float start = parachuteRenderer.color.a;
            float t = 0;
            while (t < 1.0f)
            {
                parachuteRenderer.color = new Color(1, 1, 1, Mathf.Lerp(start, alpha, t));
                t += Time.deltaTime;

                yield return null;
            }

            parachuteRenderer.color = new Color(1, 1, 1, alpha);
        }
    }
}
