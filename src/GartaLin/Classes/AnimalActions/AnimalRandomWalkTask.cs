/*
 * Wander task confined to a rectangle. In IDLE it waits a random timeout, fires the Animator
 * "idle" trigger partway through, then picks a uniform random point inside the rect and pushes it
 * to the mover. In WALKING it waits until the mover has no target, then returns to IDLE with a new
 * timeout. An "OnInputDown" event ends the idle wait early. Update returns false on every path.
 */
using System;
using UnityEngine;
using GartaLin.Services;

namespace GartaLin.Classes.AnimalActions
{
    public class AnimalRandomWalkTask : BrainTask
    {
        enum eState : int
        {
            IDLE,
            WALKING
        };

        private Rect rect;
        private eState currentState;
        private float idleTimeout;
        private float idleTriggerTimeout;

        private float idleTimeoutMin;
        private float idleTimeoutMax;

        public AnimalRandomWalkTask(Rect rect, float idleMin, float idleMax)
        {
            this.rect = rect;
            idleTimeoutMin = idleMin;
            idleTimeoutMax = idleMax;
            SetIdle();
        }

        public void SetIdle()
        {
            currentState = eState.IDLE;
            idleTimeout = UnityEngine.Random.Range(idleTimeoutMin, idleTimeoutMax);
            // The idle animation is set for halfway through the wait; for example, a 12 s idle
            // triggers it after 6 s.
            idleTriggerTimeout = idleTimeout/2.0f;
        }

        public void SetMove()
        {
            currentState = eState.WALKING;
            var targetPositionX = UnityEngine.Random.Range(rect.xMin, rect.xMax);
            var targetPositionY = UnityEngine.Random.Range(rect.yMin, rect.yMax);
            character.mover.Push(new MoverTargetPosition(new Vector3(targetPositionX, targetPositionY, 0f)));
        }

        public override void SendEvent(string ev)
        {
            base.SendEvent(ev);
            if (ev == "OnInputDown")
            {
                // Zeroing the timer makes the next Update start a walk, because the timer is below
                // zero after deltaTime is taken off.
                idleTimeout = 0;
            }
        }

        public override bool Update()
        {
            switch ( currentState )
            {
                case eState.IDLE:
                {
                    idleTriggerTimeout -= Time.deltaTime;
                    if (idleTriggerTimeout <= 0f)
                    {
                        // The next trigger is set to twice the remaining idle time, so it cannot
                        // come before the walk starts; with 6 s left the next trigger would be 12
                        // s away, and SetIdle resets it first.
                        idleTriggerTimeout = idleTimeout * 2f;
                        character.GetComponent<Animator>().SetTrigger("idle");
                    }

                    idleTimeout -= Time.deltaTime;
                    if (idleTimeout < 0)
                    {
                        SetMove();
                    }
                    break;
                }
                case eState.WALKING:
                {
                    if (!character.mover.IsHaveTarget())
                    {
                        SetIdle();
                    }
                    break;
                }
            }
            return false;
        }
    }
}
