using GartaLin.Classes.Animals;
using UnityEngine;
using GartaLin.Services;

namespace GartaLin.Classes.AnimalActions
{
    /// <summary>
    /// Raven theft sequence driven by animation events and player hits. BEGIN shows the fly-to-main
    /// animator. "fly_to_main" moves to STEAL, where the timer runs. Each hit event moves to HIT,
    /// shows the hit animator and raises the count, and the "hit" event returns to STEAL. STEAL
    /// ends when stealingTime has passed or the hits reach awayCount, and then shows the
    /// main-to-fly animator. "main_to_fly" moves to EXIT, at which point Update returns true. Every
    /// animator switch hides all children first, so only one is visible at a time.
    /// </summary>
    public sealed class RavenStealing : BrainTask
    {
        private enum eState : int
        {
            BEGIN,
            STEAL,
            HIT,
            END,
            EXIT
        }
    
        private eState currentState;
        /// <summary>
        /// Advanced only in StealUpdate, so time spent in BEGIN or HIT does not count toward
        /// stealingTime.
        /// </summary>
        private float timeout;
        private readonly float stealingTime;

        /// <summary>
        /// The number of hits that drives the raven away; once reached, further hits are ignored.
        /// </summary>
        private readonly int awayCount;
        private int count;
        /// <summary>
        /// Set only when the time runs out before enough hits; Stop then reports the theft to the
        /// target.
        /// </summary>
        private bool success;

        private const string kFlyToMainEventKey = "fly_to_main";
        private const string kMainToFlyEventKey = "main_to_fly";
        private const string kHitEventKey = "hit";

        public RavenStealing(float stealingTime, int count)
        {
            this.stealingTime = stealingTime;
            awayCount = count;
            timeout = 0f;
            this.count = 0;
            currentState = eState.BEGIN;
        }
            
        public override void Start()
        {
            base.Start();
        }

        public override void Stop()
        {
            base.Stop();

            var raven = character as RavenBird;
            if (raven != null)
            {
                if (success)
                {
                    // Whether or not the theft succeeded, the target's stealing flag is cleared
                    // and the raven releases it.
                    raven.currentTarget.OnTaskFinished();
                }

                raven.currentTarget.SetStealing(false);
                raven.currentTarget = null;
            }
        }

        public override bool Update()
        {
            switch (currentState)
            {
                case eState.BEGIN:
                    BeginUpdate();
                    break;
                case eState.STEAL:
                    StealUpdate();
                    break;
                case eState.END:
                    break;
                case eState.HIT:
                    break;
            }
        
            return (currentState == eState.EXIT);
        }

        private void BeginUpdate()
        {
            var raven = character as RavenBird;
            if (raven != null)
            {
                // The activeSelf check keeps the children from being hidden and re-shown every
                // frame while in BEGIN.
                if (!raven.flyToMainAnimator.gameObject.activeSelf)
                {
                    HideAllStates();

                    raven.flyToMainAnimator.gameObject.SetActive(true);
                }
            }
        }

        private void StealUpdate()
        {            
            timeout += Time.deltaTime;
            // For example, with stealingTime 5 and awayCount 3, the third hit sets HIT; when its
            // "hit" event returns to STEAL, this check ends the theft on the next frame.
            if (timeout >= stealingTime || count >= awayCount)
            {
                currentState = eState.END;

                var raven = character as RavenBird;
                if (raven != null)
                {
                    if (!raven.mainToAnimator.gameObject.activeSelf)
                    {
                        HideAllStates();
                        raven.mainToAnimator.gameObject.SetActive(true);
                    }
                }           
            
                // Reaching the hit limit takes priority: if both conditions hold on the same
                // frame, success stays false.
                if (timeout >= stealingTime && count < awayCount)
                {
                    success = true;
                }
            }
        }

        private void HideAllStates()
        {
            for (int i = 0; i < character.transform.childCount; i++)
            {
                character.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        public override void SendEvent(string ev)
        {
            base.SendEvent(ev);

            switch (ev)
            {
                case kFlyToMainEventKey:
                    EnableStealing();
                    break;
                case RavenBird.kHitingKey:
                    // Hits after the limit are dropped, so they neither restart the hit animation
                    // nor pass awayCount.
                    if (count >= awayCount)
                        return;
                    currentState = eState.HIT;

                    var raven = character as RavenBird;
                    if (raven != null)
                    {
                        if (!raven.hitAnimator.gameObject.activeSelf)
                        {
                            HideAllStates();

                            raven.hitAnimator.gameObject.SetActive(true);
                        }
                    }

                    count++;
                    break;
                case kHitEventKey:
                    EnableStealing();
                    break;
                case kMainToFlyEventKey:

                    // EXIT is the only state for which Update reports the task finished.
                    currentState = eState.EXIT;
                    break;
            }
        }

        private void EnableStealing()
        {
            currentState = eState.STEAL;

            var raven = character as RavenBird;
            if (raven != null)
            {
                if (!raven.stealAnimator.gameObject.activeSelf)
                {
                    HideAllStates();
                    raven.stealAnimator.gameObject.SetActive(true);
                }
            }
        }
    }
}
