/*
 * UI bar whose child Image named fill shows progress. SetTarget resets the scale and moves the bar
 * to the target's progress bar position.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Classes
{
    public class RoundbarEntity : Entity
    {
        public ITaskTarget target;
        Image fill;

        public override void Awake()
        {
            base.Awake();
            fill = transform.FindChild("fill").GetComponent<Image>();
        }

        public void UpdateProgress(float progress)
        {
            // Values are clamped to 0..1, so 1.4 shows a full bar and -0.2 an empty one.
            fill.fillAmount = Mathf.Clamp01(progress);
        }

        public void SetTarget(ITaskTarget target)
        {
            this.target = target;
            GetComponent<RectTransform>().localScale = Vector3.one;
            transform.GetComponent<RectTransform>().position = target.GetProgressBarPosition();
        }
    }
}
