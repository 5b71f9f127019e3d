/*
 * Patrols at random between patrol targets until a trigger object goes inactive and a path to the
 * exit exists. It then stops patrolling, clears the mover, plays the action animation, fades out
 * and deactivates itself. Update makes the patrol moves, gated by a Timer, while the brain tasks
 * queued in KernelLoaded decide when the patrol ends; patrolMode is the flag shared between the
 * two.
 */
using System.Collections;
using GartaLin.Classes.CharacterActions;
using UnityEngine;

namespace GartaLin.Classes
{
    internal class CharacterPatrolRunaway : CharacterEntity
    {
        public override void Awake()
        {
            base.Awake();

            // Built from patrolTimeout and -1, with skipTime appended; Update starts a patrol move
            // only on a frame where Tick returns true.
            timer = new Timer(patrolTimeout, -1);
            timer.Append(skipTime);
        }

        public float patrolTimeout = 10;
        public GameObject[] patrolTargets;
        public GameObject exitTarget;
        public GameObject trigger;
        public float skipTime;
        Timer timer;
        bool patrolMode = true;
        /// <summary>
        /// -1 matches no index, so the first pick always moves.
        /// </summary>
        int patrolTarget = -1;

        private void StopPatrol()
        {
            patrolMode = false;
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();

            brain.PushTask(new CharacterTaskWaitCondition(x => {
                return !trigger.activeSelf;
            }));

            brain.PushTask(new CharacterTaskWaitForPath(exitTarget));
            brain.PushTask(new CharacterFunctionTask(x => {
                StopPatrol();
            }));
            brain.PushTask(new CharacterFunctionTask(x => {
                StartCoroutine(_Exploding());
            }));
        }

        IEnumerator _Exploding()
        {
            // Clearing the mover halts any patrol move in progress, since StopPatrol only prevents
            // new ones.
            mover.Clear();
            GetComponent<Animator>().SetBool("action", true);
            yield return new WaitForSeconds(1.5f);
            var renderer = GetComponent<SpriteRenderer>();
            // Alpha falls from 1 to 0 over about one second of frame time before the object is
            // deactivated.
            float t = 1;
            while (t > 0) {
                t -= Time.deltaTime;
                renderer.color = new Color(1, 1, 1, t);
                yield return null;
            }
            gameObject.SetActive(false);
        }

        public override void Update()
        {
            base.Update();

            if (patrolMode == true && mover.IsMoving() == false && timer.Tick() == true) {
                var rnd = UnityEngine.Random.Range(0, patrolTargets.Length);
                // A pick equal to the current target is dropped for this tick rather than redrawn;
                // with 3 targets, Range(0, 3) returns 0, 1 or 2, and a repeat moves nothing. With
                // a single target, the character moves only once.
                if (rnd != patrolTarget) {
                    patrolTarget = rnd;
                    mover.MoveTo(patrolTargets[patrolTarget], 0, true);
                }
            }
        }
    }
}
