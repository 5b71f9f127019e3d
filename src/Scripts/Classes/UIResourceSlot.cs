/*
 * Resource counter slot that finds its Image, Text and bonus star effects by child name, sets its
 * icon and text on demand, and plays the stars on request.
 */
using UnityEngine;
using UnityEngine.UI;
using uFrame.Kernel;
using UniRx;
using GartaLin.Services;
using GartaLin.Utils;

namespace GartaLin
{
    public class UIResourceSlot : UIEntity
    {
		private Image image;
		private Text text;
		public Color defaultColor;
        public ParticleSystem[] pSystems;
        public Resource.eType rType;

        public override void Awake()
        {
			image = this.transform.FindChild("Image").GetComponent<Image>();
			text = this.transform.FindChild("Text").GetComponent<Text>();

            pSystems = this.transform.FindChild("fx-stars-bonus").GetComponentsInChildren<ParticleSystem>();
            StopEmission();
			// Captured after the text is found, so PunchColor fades back to the text's starting
			// color.
			defaultColor = text.color;
		}

		public void SetIcon(string path)
		{
			image.sprite = SpriteDatabase.GetSprite(path);
		}

		public void SetText(string txt)
		{
			text.text = txt;
		}


        public virtual void StartEmission()
        {
            for (var i = 0; i < pSystems.Length; i++)
            {
                pSystems[i].Clear(true);
                // Clearing and a tiny simulate restart each system from a fresh state before it
                // plays.
                pSystems[i].Simulate(0.0001f, true, true);
                pSystems[i].Play(true);
            }
        }

        public virtual void StopEmission()
        {
            for (var i = 0; i < pSystems.Length; i++)
            {
                pSystems[i].Stop(true);
            }
        }

		public void PunchColor(Color c)
		{
			iTween.PunchScale(this.gameObject, iTween.Hash("amount", Vector3.one*0.2f));
			iTween.ValueTo(this.gameObject, iTween.Hash("onupdate", "OnColorTween", "time", 0.3f, "from", defaultColor, "to", c));
			// The second tween waits 0.3 seconds, the length of the first, so the color returns
			// from c only after reaching it.
			iTween.ValueTo(this.gameObject, iTween.Hash("delay", 0.3f, "onupdate", "OnColorTween", "time", 0.3f, "from", c, "to", defaultColor));
		}

		public void OnColorTween(Color value)
		{
			text.color = value;
		}
    }
}
