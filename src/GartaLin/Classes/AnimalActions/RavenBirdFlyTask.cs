/*
 * Flies a raven once from a start point to an end point and then reports the task finished. A zero
 * start point is replaced by a random point beyond the right screen edge, and a zero end point by
 * one beyond the left edge. On Start it hides every child object, shows the fly animator and
 * begins the flight. SetIdle only changes the state, so when the flight ends the bird is not
 * parked or re-timed. Update then returns true. Stop hides the children again.
 */
using System;
using UnityEngine;
using GartaLin.Services;

namespace GartaLin.Classes.AnimalActions
{
    public class RavenBirdFlyTask : AnimalBirdFlyTask
    {
        private bool started;
        private Vector3 startPoint;
        private Vector3 endPoint;

        /// <summary>
        /// The base constructor's SetIdle call runs this class's override, so it only sets IDLE,
        /// and the zero min and max timeouts are never used.
        /// </summary>
        public RavenBirdFlyTask(Vector3 startPoint = new Vector3(), Vector3 endPoint = new Vector3()) : base(0f, 0f)
        {
            this.startPoint = startPoint;
            this.endPoint = endPoint;
        }

        public override void Start()
        {
            base.Start();
            
            HideAllStates();

            (character as Animals.RavenBird).flyAnimator.gameObject.SetActive(true);
            character.transform.position = Vector3.left * 10000;
            SetMove();
            started = true;
        }

        private void HideAllStates()
        {
            for (int i = 0; i < character.transform.childCount; i++)
            {
                character.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        public override void Stop()
        {
            base.Stop();
            HideAllStates();

            started = false;
        }

        public override bool Update()
        {
            base.Update();
            // Before Start, the state is already IDLE from construction, so the started flag keeps
            // the task from finishing early.
            return started && currentState == eState.IDLE;
        }

        public override void SetMove()
        {
            currentState = eState.WALKING;

            // Squared lengths under 0.001 count as "unset"; a point chosen at random is stored
            // back into the field and reused on later calls.
            endPoint = Math.Abs(endPoint.sqrMagnitude) < 0.001f ? Camera.main.ScreenToWorldPoint(new Vector3(-Screen.width * 0.1f, UnityEngine.Random.Range(0, Screen.height))) : endPoint;
            endPoint.z = 0.0f;

            startPoint = Math.Abs(startPoint.sqrMagnitude) < 0.001f ? Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * 1.1f, UnityEngine.Random.Range(0, Screen.height))) : startPoint;
            startPoint.z = 0.0f;

            character.transform.position = startPoint;
            character.mover.Push(new MoverTargetPosition(endPoint));
        }

        public override void SetIdle()
        {
            currentState = eState.IDLE;
        }
    }
}
