using UnityEngine;
using GartaLin.Interfaces;
using UnityEngine.UI;

namespace GartaLin.Classes
{
    public class SimplebarEntity : Entity
    {
        public IHintable target;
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

        public void SetTarget(IHintable target)
        {
            this.target = target;
            ((Transform)GetComponent<RectTransform>()).localScale = Vector3.one;
            ((Transform)transform.GetComponent<RectTransform>()).position = target.GetProgressBarPosition();
        }
    }
}
