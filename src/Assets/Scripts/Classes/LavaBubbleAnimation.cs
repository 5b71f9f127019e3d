/*
 * Plays a lava bubble at random intervals. Each time the timer ticks, it fades the sprite in over
 * about a second, starts the bubble animation, waits three seconds and fades the sprite out. The
 * first wait is random between 0 and idleTimeoutMax, and later waits lie between idleTimeoutMin
 * and idleTimeoutMax.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GartaLin.Classes
{
 
    public class LavaBubbleAnimation : MonoBehaviour
    {
        public float idleTimeoutMin = 15;
        public float idleTimeoutMax = 25;

        private Timer timer;

        private SpriteRenderer spriteRenderer;
        private Animator animator;

        private void Awake()
        {
            animator = GetComponent<Animator>();
            spriteRenderer = GetComponent<SpriteRenderer>();

            timer = new Timer(Random.Range(0, idleTimeoutMax), 1);
        }

        private void RestartTimer()
        {
            timer.Restart(Random.Range(idleTimeoutMin, idleTimeoutMax));
        }

        private void Update()
        {
            if (timer.Tick())
            {
                StartCoroutine(_Animate());

                // A new coroutine starts on every tick, so an interval shorter than the roughly
                // five-second sequence lets two sequences overlap.
                RestartTimer();
            }
        }

        private IEnumerator _Animate()
        {
            {
                float t = 0;
                while (t < 1)
                {
                    t += Time.deltaTime;
                    spriteRenderer.color = new Color(1, 1, 1, t); // ->

                    yield return null;
                }
            }

            animator.Play(Animator.StringToHash("Environment_Bubble_Start"));

            yield return new WaitForSeconds(3f);

            {
                // <-
                float t = 1;
                while (t > 0)
                {
                    t -= Time.deltaTime;
                    spriteRenderer.color = new Color(1, 1, 1, t);

                    yield return null;
                }

                // Alpha is forced to exactly 0, because the loop can end on a small negative
                // value.
                spriteRenderer.color = new Color(1, 1, 1, 0);
            }
        }
    }

}
