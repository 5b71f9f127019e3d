/*
 * Moves the trail effect from its current position to the fill edge of the spell panel bar,
 * interpolating over about one second. On arrival it publishes the points, stops emission and
 * plays a UI effect. After one second it moves the trail back to the star's position. OnPoolFetch
 * stops emission so a reused star starts quiet.
 */
using UnityEngine;
using System.Collections;
using GartaLin.Components;
using GartaLin.Services;
using uFrame.Kernel;

namespace GartaLin.Classes
{
    public class SpellStarEntity : MapEntity
    {
        public int points;

        public FXEntity trail;

        public void Run()
        {
            StartCoroutine(_Move());
        }


        IEnumerator _Move()
        {
            trail.StartEmission();
            var barImage = FindObjectOfType<UISpellPanel>().fillImage;

            var corners = new Vector3[4];
            // Unity returns the corners as bottom-left, top-left, top-right, bottom-right.
            barImage.rectTransform.GetWorldCorners(corners);
            for (int i = 0; i < corners.Length; i++)
            {
                corners[i].z = 1f;
            }

            // The distance from bottom-left to bottom-right is the bar's width.
            var distance = Vector2.Distance(corners[0], corners[3]);

            // Current fill edge offset. For example, width 4 and fillAmount 0.25 give 1.
            var w = Mathf.Lerp(0, distance, barImage.fillAmount);

            // Target point: the fill edge, centred vertically between the bottom and top corners.
            var position = new Vector3(corners[0].x + w, (corners[0].y + corners[1].y) / 2f, 0f);

            var beginPosition = trail.transform.position;
            bool moving = true;
            var timeout = 0f;
            while (moving)
            {
                timeout += Time.deltaTime;
                // timeout acts as the interpolation factor, and Vector3.Lerp clamps it at 1, so
                // the trail reaches the target after about one second.
                trail.transform.position = Vector3.Lerp(beginPosition, position, timeout);


                yield return null;

                // Arrival is tested after the frame yields; a squared distance under 0.05 is about
                // 0.22 units.
                if ((trail.transform.position - position).sqrMagnitude < 0.05f)
                {
                    var pushEvent = new PushPointsEvent();
                    pushEvent.points = points;
                    Publish(pushEvent);

                    moving = false;
                    trail.StopEmission();
                    var fxCmd = new PlayFXCmd();
                    fxCmd.fxName = "fx-gold-fish-ui";
                    fxCmd.owner = this;
                    fxCmd.timeout = 0f;
                    fxCmd.position = trail.transform.position;
                    Publish(fxCmd);
                    yield return new WaitForSeconds(1f);
                    // Moves the trail back to the star, ready for another run.
                    trail.transform.position = transform.position;
                }
            }
        }

        public override void OnPoolFetch()
        {
            base.OnPoolFetch();
            trail.StopEmission();
        }

        public override void OnPoolRelease()
        {
            base.OnPoolRelease();
        }
    }
}
