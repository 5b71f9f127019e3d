/*
 * Plays idle animations on a character at random intervals. Each frame Update counts down a
 * timeout drawn between the min and max. When the timeout runs out it may pick a random "idle_idx"
 * clip, fires the Animator's "idle" trigger and draws a new timeout. An "OnInputDown" event cuts
 * the wait short. Update returns false on every path.
 */
using System;
using UnityEngine;
using GartaLin.Services;

namespace GartaLin.Classes.AnimalActions
{
    public class AnimalIdleTask : BrainTask
    {
        private float idleTimeout;

        private float idleTimeoutMin;
        private float idleTimeoutMax;
        private int idleCount;

        public AnimalIdleTask(float idleMin, float idleMax, int idleCount)
        {
            idleTimeoutMin = idleMin;
            idleTimeoutMax = idleMax;
            this.idleCount = idleCount;
            SetIdle();
        }

        public void SetIdle()
        {
            idleTimeout = UnityEngine.Random.Range(idleTimeoutMin, idleTimeoutMax);
        }

        public override void SendEvent(string ev)
        {
            base.SendEvent(ev);
            if (ev == "OnInputDown")
            {
                // Zeroing the timer makes the next Update fire at once, because 0 minus deltaTime
                // drops below zero.
                idleTimeout = 0;
            }
        }

        public override bool Update()
        {
            idleTimeout -= Time.deltaTime;
            if (idleTimeout < 0f)
            {
                // The integer Range excludes its upper bound, so idleCount 3 gives idle_idx 0, 1
                // or 2; with a single clip the float is left untouched.
                if (idleCount > 1)
                    character.GetComponent<Animator>().SetFloat("idle_idx", UnityEngine.Random.Range(0, idleCount));
                character.GetComponent<Animator>().SetTrigger("idle");

                idleTimeout = UnityEngine.Random.Range(idleTimeoutMin, idleTimeoutMax);
            }
            return false;
        }
    }
}
