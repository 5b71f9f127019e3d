/*
 * Shows a fill bar next to an IHintable target. Awake caches the image of the child named "fill".
 * SetTarget resets the scale, moves the bar to the target's progress-bar position and plays a
 * short punch-scale. UpdateProgress clamps its input to 0–1, so 1.4 fills fully and -0.2 empties.
 */
using GartaLin.Interfaces;
using GartaLin.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Classes
{
    public class UpgradeBarEntity : Entity
    {
        public IHintable target;

        private Image fill;

        public override void Awake()
        {
            base.Awake();

            fill = transform.FindChild("fill").GetComponent<Image>();
        }

        public void UpdateProgress(float progress)
        {
            fill.fillAmount = Mathf.Clamp01(progress);
        }

        public void SetTarget(IHintable target)
        {
            this.target = target;
            // Resetting to scale 1 first means each SetTarget starts its punch from normal size.
            GetComponent<RectTransform>().localScale = Vector3.one;
            GetComponent<RectTransform>().GetComponent<RectTransform>().position = target.GetProgressBarPosition();
            iTween.PunchScale(gameObject, Vector3.one*0.1f, 0.5f);
        }
    }
}
