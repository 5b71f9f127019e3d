/*
 * Drives a map resource that, once its task finishes, spends restoreTime seconds in RESTORE before
 * it can be worked again. The object's direct children act as visual stages. In READY only the
 * last child is shown. During RESTORE one child is chosen from the progress made so far. OnUpdate
 * counts timeout down, updates the simple bar and redraws each frame, and on expiry plays the
 * restore feedback and returns to READY. An INSTANT_RESTORE spell cuts any running restore short.
 * KernelLoaded must run first, because SetState uses the child list and the bar service it
 * prepares.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System.Collections.Generic;
using GartaLin.Services;
using GartaLin.Classes;
using UniRx;

namespace GartaLin.Classes
{
    /// <summary>
    /// Removable Object puted to map
    /// </summary>
    public class ResourceRestoreable : ResourceMapEntity
    {
        public SimplebarService simplebarService;


        /// <summary>
        /// Effect name played once when a restore completes; empty means none.
        /// </summary>
        public string fxRestore;
        /// <summary>
        /// Effect name started partway through a restore and stopped again when READY is reached.
        /// </summary>
        public string onRestoreFXEffect;
        /// <summary>
        /// When set, completing a restore punches the scale and sends PunchHighlight to this
        /// object.
        /// </summary>
        public bool fxRestorePunch;
        public bool isStealable;
        /// <summary>
        /// Sound played at this position when a restore completes; empty means none.
        /// </summary>
        public string readyClip;
        /// <summary>
        /// Optional anchor returned by GetRavenPosition; without it, the object's own position is
        /// used.
        /// </summary>
        public GameObject ravenPosition;



        public enum eState
        {
            READY,
            RESTORE
        }

        public eState state = eState.READY;

        /// <summary>
        /// Direct children in hierarchy order; the last one is the READY look, the others are
        /// restore stages.
        /// </summary>
        Transform[] stateTransforms;
        /// <summary>
        /// Seconds left in the current restore; OnUpdate only acts while it is positive.
        /// </summary>
        float timeout;
        /// <summary>
        /// Set from outside through SetStealing; while true, IsWorkAvailable reports false.
        /// </summary>
        bool isStealingNow;

        /// <summary>
        /// True while onRestoreFXEffect is playing, so it is started and stopped only once per
        /// restore.
        /// </summary>
        bool started;
        /// <summary>
        /// Counts SetState calls made while stage 1 is shown, delaying the start of
        /// onRestoreFXEffect.
        /// </summary>
        int index;

        public void SetStealing(bool isStealingNow)
        {
            this.isStealingNow = isStealingNow;
        }

        public bool IsStealable()
        {
            return isStealable;
        }

        public Vector3 GetRavenPosition()
        {
            if (ravenPosition != null)
            {
                return ravenPosition.transform.position;
            }
            else
            {
                return transform.position;
            }
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();

            this.OnEvent<OnSpellStartedEvent>().Subscribe(mEvent =>
            {
                if (mEvent.spellType == eSpellType.INSTANT_RESTORE)
                {
                    var cmd = new PlayFXCmd();
                    cmd.fxName = "fx-spell-restore";
                    cmd.position = GetFXPosition();
                    Publish(cmd);
                    if (state == eState.RESTORE)
                    {
                        // Any effect plays regardless of state, but only a running restore is
                        // shortened: the next frame whose deltaTime exceeds 0.01 drives timeout
                        // below zero and completes it.
                        timeout = 0.01f;
                    }
                }
            });


            simplebarService = uFrame.Kernel.uFrameKernel.Container.Resolve<SimplebarService>();

            InitializeStates();
            SetState();

        }



        /// <summary>
        /// Collects every direct child in order and hides it; SetState then decides which one to
        /// show.
        /// </summary>
        public virtual void InitializeStates()
        {
            var states = new List<Transform>();
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                states.Add(child);
                states[i].gameObject.SetActive(false);
            }

            stateTransforms = states.ToArray();
        }


        public virtual void SetState()
        {
            if (state == eState.READY)
            {
                var cmd = new HideSimplebarCmd();
                cmd.target = this;
                Publish(cmd);


                // In READY only the last child is active.
                for (int i = 0; i < stateTransforms.Length; i++)
                {
                    stateTransforms[i].gameObject.SetActive(i == stateTransforms.Length - 1);
                }

                // Stops the restore effect only if it was started during this restore, then clears
                // the flag.
                if (!string.IsNullOrEmpty(onRestoreFXEffect) && started)
                {

                    var stopCmd = new StopFxCmd();
                    stopCmd.owner = this;
                    Publish(stopCmd);

                    started = false;
                }

                index = 0;


            }
            else
            {
                simplebarService.Show(this);
                if (stateTransforms == null)
                {
                    Debug.LogError("Transforms is null for: " + name);
                }
                // Fraction of the restore done, clamped to 0..1; a zero restoreTime is replaced by
                // 0.01 to avoid dividing by zero. Example: restoreTime 10 and timeout 4 give 0.6.
                float progress = Mathf.Clamp01(1 - timeout / (restoreTime > 0 ? restoreTime : 0.01f));

                // Maps progress onto stages 0..Length-2, leaving the last child for READY. With 5
                // children and progress 0.6, (5-2)*0.6 = 1.8 rounds to 2.
                int maxIndex = Mathf.RoundToInt((stateTransforms.Length - 2) * progress);
                for (int i = 0; i < stateTransforms.Length; i++)
                {
                    var activeFlag = i == maxIndex;
                    // Only objects whose active flag differs are toggled, so repeated per-frame
                    // calls change nothing once the stage is set.
                    if (stateTransforms[i].gameObject.activeSelf != activeFlag)
                    {
                        stateTransforms[i].gameObject.SetActive(activeFlag);
                    }
                }

                if (maxIndex == 1)
                {
                    index++;
                }

                // The restore effect starts on the 11th call with stage 1 shown, and only once per
                // restore.
                if (!string.IsNullOrEmpty(onRestoreFXEffect) && !started && maxIndex == 1 && index > 10)
                {
                    var cmd = new PlayFXCmd();
                    cmd.fxName = onRestoreFXEffect;
                    cmd.timeout = 0f;
                    cmd.owner = this;
                    cmd.position = transform.position;
                    Publish(cmd);
                    started = true;
                    index = 0;
                }
            }
        }


        public override void OnUpdate()
        {
            base.OnUpdate();

            if (timeout > 0)
            {
                timeout -= Time.deltaTime;
                // Completion runs only after timeout goes strictly below zero. It hides the bar
                // and plays the optional effect, punch and sound. It switches to READY through
                // SetState before CheckInputEnter.
                if (timeout < 0)
                {
                    var cmd = new HideSimplebarCmd();
                    cmd.target = this;
                    Publish(cmd);

                    if (!string.IsNullOrEmpty(fxRestore))
                    {
                        var playFxCmd = new PlayFXCmd();
                        playFxCmd.fxName = fxRestore;
                        playFxCmd.position = GetFXPosition();
                        playFxCmd.owner = this;
                        Publish(playFxCmd);
                    }
                    if (fxRestorePunch)
                    {
                        iTween.PunchScale(gameObject, iTween.Hash("amount", Vector3.one * 0.1f));
                        gameObject.SendMessage("PunchHighlight");
                    }
                    state = eState.READY;
                    SetState();

                    if (!string.IsNullOrEmpty(readyClip))
                    {

                        SoundManager.GetInstance().PlaySound(transform.position, readyClip);
                    }
                    CheckInputEnter();

                }
                else
                {
                    // Bar progress uses the same formula as SetState without the clamp. Example:
                    // restoreTime 10 and timeout 7 give 0.3.
                    simplebarService.UpdateProgress(this, 1.0f - timeout / restoreTime);
                    SetState();
                }
            }
        }


        public override bool IsWorkAvailable()
        {
            // Work is offered only in READY, when the base checks pass and no theft is in
            // progress.
            return state == eState.READY && base.IsWorkAvailable() && !isStealingNow;
        }

        public override void OnInputEnter()
        {
            // Hover passes to the base when work is available, or when the object is disabled but
            // eventOnDisabled is set.
            if (IsWorkAvailable() || (!isEnabled && eventOnDisabled))
            {
                base.OnInputEnter();
            }
        }

        public override void OnInputExit()
        {
            base.OnInputExit();
        }

        public override void OnInputDown()
        {
            // Presses are ignored while a restore is running.
            if (state == eState.READY)
            {
                base.OnInputDown();
            }
        }


        /// <summary>
        /// Pushes the score and starts a full-length restore. SetState runs first, so the bar and
        /// stage are shown before the FSM receives ON_RESOURCE_TAKE.
        /// </summary>
        public override void OnTaskFinished()
        {
            var pushscore = new PushScoreCmd();
            pushscore.score = score;
            Publish(pushscore);
            state = eState.RESTORE;
            timeout = restoreTime;
            SetState();

            if (fsm != null)
            {
                fsm.SendEvent("ON_RESOURCE_TAKE");
            }

            CheckInputEnter();
        }
    }
}
