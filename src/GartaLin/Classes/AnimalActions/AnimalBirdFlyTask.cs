/*
 * Bird task that switches between hiding and flying across the screen. In IDLE the bird is parked
 * far off screen at x = -10000 while a random timeout counts down. In WALKING it is placed 10%
 * beyond one screen edge at a random height and sent to a point beyond the opposite edge. The
 * direction is flipped at random with 50% odds. Once the mover reports no target, SetIdle parks
 * the bird and draws a new timeout. Subclasses override SetIdle and SetMove to change this cycle.
 * Update returns false in both states.
 */
using System;
using UnityEngine;
using GartaLin.Services;

namespace GartaLin.Classes.AnimalActions
{
    public class AnimalBirdFlyTask : BrainTask
    {
        protected enum eState : int
        {
            IDLE,
            WALKING
        };

        protected eState currentState;
        private float idleTimeout;

        private float idleTimeoutMin;
        private float idleTimeoutMax;

        public AnimalBirdFlyTask(float idleMin, float idleMax)
        {
            idleTimeoutMin = idleMin;
            idleTimeoutMax = idleMax;
            SetIdle();
        }

        public virtual void SetIdle()
        {
            currentState = eState.IDLE;
            idleTimeout = UnityEngine.Random.Range(idleTimeoutMin, idleTimeoutMax);
            // The constructor calls SetIdle before a character is attached, hence the null check;
            // Start does the parking instead.
            if (character != null)
                character.transform.position = Vector3.left * 10000;
        }

        public override void Start()
        {
            base.Start();
            character.transform.position = Vector3.left * 10000;
        }

        public virtual void SetMove()
        {
            currentState = eState.WALKING;
            
            // Screen x of -10% and 110% of the width puts both points just outside the view; the
            // integer Range chooses a row from 0 to height - 1.
            var startPoint = Camera.main.ScreenToWorldPoint(new Vector3(-Screen.width * 0.1f, UnityEngine.Random.Range(0, Screen.height)));
            var endPoint = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * 1.1f, UnityEngine.Random.Range(0, Screen.height)));
            // ScreenToWorldPoint keeps the camera's depth here, so z is reset to put the flight on
            // the z = 0 plane.
            startPoint.z = 0.0f;
            endPoint.z = 0.0f;

            if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.5f)
            {
                 var p = startPoint;
                 startPoint = endPoint;
                 endPoint = p;
            }

            character.transform.position = startPoint;
            character.mover.Push(new MoverTargetPosition(endPoint));
        }

        public override bool Update()
        {
            switch ( currentState )
            {
                case eState.IDLE:
                {
                    idleTimeout -= Time.deltaTime;
                    if (idleTimeout < 0)
                    {
                        SetMove();
                    }
                    break;
                }
                case eState.WALKING:
                {
                    // The bird goes back into hiding only after the mover has dropped its target.
                    if (!character.mover.IsHaveTarget())
                    {
                        SetIdle();
                    }
                    break;
                }
            }
            return false;
        }

        public override void SendEvent(string ev)
        {
            base.SendEvent(ev);
        }
    }
}
