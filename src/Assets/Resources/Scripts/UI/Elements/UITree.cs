/*
 * Gives each UI tree image a random tint, size and optional mirror once per object. In play mode
 * it sways the image by setting the material's _Skew to a sine of real time plus a per-instance
 * phase.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

namespace GartaLin.Components
{
	[ExecuteInEditMode]
	public class UITree : MonoBehaviour
	{
		[HideInInspector]
		public int _instanceId;

		public float scaleAmount = 1;
		public float skewAmount = 2;

		public float rndScaleAmount;
		public float rndColorAmount;

		public bool isRndFlip;

		Image renderer;
		Material material;

		float randomOffset;

		public void Awake ()
		{
			randomOffset = Random.Range (0f, 10f);

			renderer = GetComponent<Image> ();

			// _instanceId holds the id of the object that was last randomised, so Awake randomises
			// again only when it is zero or differs, e.g. after the object is duplicated.
			if (_instanceId == 0 || _instanceId != GetInstanceID()) {

				renderer.color = new Color (
					Random.Range (1 - rndColorAmount, 1), 
					Random.Range (1 - rndColorAmount, 1), 
					Random.Range (1 - rndColorAmount, 1));
				
				if (System.Math.Abs (scaleAmount - 1) > Mathf.Epsilon) {
					Vector3 scale = (Vector3.one) * Random.Range (scaleAmount - rndScaleAmount/2, scaleAmount + rndScaleAmount/2);
					if (isRndFlip && Random.Range(0, 1.0f) < 0.5f) {
						scale.x = scale.x * -1;
					}
					transform.localScale = scale;
				}

				_instanceId = GetInstanceID ();
			}

			if (Application.isPlaying) {

				material = renderer.material;
			}
		}

		public void Update ()
		{
			if (Application.isPlaying) {
				// For example, skewAmount 2 swings _Skew between -2 and 2.
				material.SetFloat ("_Skew", Mathf.Sin (Time.realtimeSinceStartup + randomOffset) * skewAmount);
			}
		}

	}
}
