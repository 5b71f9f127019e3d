/*
 * A clickable map object that alternates between hidden and visible on timers read from config.
 * When tapped while visible, it flies a trail effect to the HUD spell bar and publishes a points
 * event. Update advances one shared timer: while hidden it waits a random span between
 * minhiddentime and maxhiddentime, and while visible it hides after visibletime. HideGoldFish and
 * ShowGoldFish reset that timer, swap the open and closed child objects and publish an effect
 * command at the fish.
 */
using System.Collections;
using GartaLin.Classes;
using GartaLin.Services;
using uFrame.Kernel;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Game.Classes
{
    public class GoldFishEntity : ResourceMapEntity
    {
        public GameObject openState;
        public GameObject closeState;
        public FXEntity trail;

        private bool isActive;
        private float timer;

        private float minHiddentime;
        private float maxHiddentime;
        private float visibletime;

        /// <summary>
        /// Until LoadConfig calls HideGoldFish, this stays at float.MaxValue, so the fish never
        /// shows before its config is loaded.
        /// </summary>
        private float inactiveTimeout = float.MaxValue;

        private float points;

        public override void Awake()
        {
            base.Awake();

            isActive = false;
            timer = 0;

            // Both states start off, so neither sprite is visible until LoadConfig hides the fish
            // and activates the closed state.
            openState.SetActive(false);
            closeState.SetActive(false);
        }

        public override void LoadConfig()
        {
            base.LoadConfig();

            minHiddentime = config.GetFloat("minhiddentime", 0);
            maxHiddentime = config.GetFloat("maxhiddentime", 0);
            visibletime = config.GetFloat("visibletime", 0);

            points = config.GetFloat("points", 0);

            HideGoldFish();
        }

        public override string GetTableKey()
        {
            return "clickobjects";
        }

        public override void OnInputDown()
        {
            // Taps while hidden are ignored. A tap while visible hides the fish at once, and the
            // flight only runs when a trail is assigned.
            if (isActive)
            {
                HideGoldFish();

                if (trail != null)
                {
                    StartCoroutine(Moving());
                }
            }
        }

        private IEnumerator Moving()
        {
            trail.StartEmission();

            // Find target on HUD
            var image = GameObject.Find("Kernel/UICanvas/ui-spell-panel/spell-bar/fill-bar").GetComponent<Image>();
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right in that order;
            // z is then forced to 1 on all four.
            var corners = new Vector3[4];
            image.rectTransform.GetWorldCorners(corners);
            for (int i = 0; i < corners.Length; i++)
                corners[i].z = 1;

            // From corner fill ammount
            float distance = Vector2.Distance(corners[1], corners[3]);
            // The span from the top-left to the bottom-right corner is scaled by fillAmount. For
            // example, a fill of 0.5 over a 4-unit span puts the target 2 units right of the left
            // edge.
            float w = Mathf.Lerp(0, distance, image.fillAmount);
            // The target y is the middle of the bar's left edge, and z is set to 0.
            Vector3 position = new Vector3(corners[0].x + w, (corners[0].y + corners[1].y) / 2, 0);

            Vector3 beginPosition = trail.transform.position;

            bool moving = true;
            float timeout = 0;

            while (moving)
            {
                timeout += Time.deltaTime;
                // The elapsed time is the lerp factor itself, so the trail reaches the target
                // after about one second, whatever the distance.
                trail.transform.position = Vector3.Lerp(beginPosition, position, timeout);
                yield return null;

                // Arrival means a squared distance under 0.05, roughly 0.22 units.
                if ((trail.transform.position - position).sqrMagnitude < 0.05f)
                {
                    PushPointsEvent e = new PushPointsEvent();
                    e.points = this.points;
                    Publish(e);

                    moving = false;
                    trail.StopEmission();

                    PlayFXCmd fx = new PlayFXCmd();
                    fx.fxName = "fx-gold-fish-ui";
                    fx.owner = this;
                    fx.timeout = 0;
                    fx.position = trail.transform.position;
                    Publish(fx);

                    // After the UI effect, the trail waits a second and then snaps back to the
                    // fish, and the loop ends because moving is false.
                    yield return new WaitForSeconds(1f);

                    trail.transform.position = base.transform.position;
                }
            }
        }

        public override void Update()
        {
            base.Update();

            if (!uFrame.Kernel.uFrameKernel.IsKernelLoaded)
                return;

            // One timer serves both phases, and it restarts from 0 on every switch.
            timer += Time.deltaTime;
            if (isActive)
            {
                if (visibletime <= timer)
                    HideGoldFish();
            }
            else
            {
                if (inactiveTimeout <= timer)
                {
                    ShowGoldFish();

                    // Show magic circle
                    if (fsm != null)
                        fsm.SendEvent("GOLDFISH_SHOW");
                }
            }
        }

        private void HideGoldFish()
        {
            timer = 0;
            // The float Random.Range includes both ends. If both config values are 0, the fish
            // shows again on the next Update.
            inactiveTimeout = Random.Range(minHiddentime, maxHiddentime);

            openState.SetActive(false);
            closeState.SetActive(true);
            isActive = false;

            PlayFXCmd fx = new PlayFXCmd();
            fx.fxName = "fx-gold-fish";
            fx.owner = this;
            fx.position = transform.position;
            fx.timeout = 0;
            Publish(fx);

            // Only hiding plays the splash sound; showing publishes the same effect without it.
            SoundManager.GetInstance().PlaySound(transform.position, "fish_splash", false);
        }

        private void ShowGoldFish()
        {
            timer = 0;

            openState.SetActive(true);
            closeState.SetActive(false);
            isActive = true;

            PlayFXCmd fx = new PlayFXCmd();
            fx.fxName = "fx-gold-fish";
            fx.owner = this;
            fx.position = transform.position;
            fx.timeout = 0;
            Publish(fx);
        }
    }

}
