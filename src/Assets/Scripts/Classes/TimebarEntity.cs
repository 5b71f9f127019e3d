/*
 * Pooled progress bar that clamps each value into 0..1 for its fill image. On fetch it starts at
 * half scale and empty, and on release it drops its target.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Classes
{
	public class TimebarEntity : Entity
	{
		public ITaskTarget target;
		public Image fill;

		public override void OnPoolRelease ()
		{
			base.OnPoolRelease ();
			target = null;
		}

		public void UpdateProgress(float val)
		{
			val = Mathf.Clamp01(val);
			fill.fillAmount = val;
		}

		public override void OnPoolFetch ()
		{
			base.OnPoolFetch ();
			GetComponent<RectTransform>().localScale = Vector3.one*0.5f;
			UpdateProgress(0);
		}
	}
}
