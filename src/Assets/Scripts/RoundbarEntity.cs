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
            fill = ((Transform)transform.FindChild("fill")).GetComponent<Image>();
        }

        public void UpdateProgress(float progress)
        {
            fill.fillAmount = Mathf.Clamp01(progress);
        }

        public void SetTarget(ITaskTarget target)
        {
            this.target = target;
            ((Transform)GetComponent<RectTransform>()).localScale = Vector3.one;
            ((Transform)transform.GetComponent<RectTransform>()).position = target.GetProgressBarPosition();
        }
    }
}
