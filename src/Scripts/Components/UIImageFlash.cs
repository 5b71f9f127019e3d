/*
 * An Image whose material "_Flash" value ramps up, jumps to full and then decays back to zero,
 * with IsFlashing reporting whether a flash is running.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace GartaLin.Components
{
	
	public class UIImageFlash : Image {

		bool isFlashing;

		protected override void Awake ()
		{
			base.Awake();
			if (Application.isPlaying)
			{
				// Each image gets its own copy of the material in play mode, so a flash does not
				// change other images that share it.
				material=Object.Instantiate(material);
			}
		}

		public void Flash()
		{
			StartCoroutine(_Flash());
		}

		public bool IsFlashing()
		{
			return isFlashing;
		}

		public IEnumerator _Flash()
		{
			isFlashing=true;
			float flash=0;
			// Rises at 2 per second to 0.5 (about 0.25 s), then jumps to 1 and falls back to 0
			// over about 0.5 s.
			while (flash<0.5f)
			{
				flash+=Time.deltaTime*2;
				material.SetFloat("_Flash", flash);
				yield return null;
			}
			flash=1;
			material.SetFloat("_Flash", flash);
			while (flash>0)
			{
				flash-=Time.deltaTime*2;
				material.SetFloat("_Flash", flash);
				yield return null;
			}
			material.SetFloat("_Flash", 0);
			isFlashing=false;
		}
	}
}
