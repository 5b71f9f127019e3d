/*
 * Dims the main camera through a NightEffect component, adding one with this shader if it is
 * missing. Setup1 fades brightness from 1 to 0.8 and Setup2 from 0.8 to 0.6, each over about one
 * second. Starting either one stops any fade still running.
 */
using GartaLin.Components;
using uFrame.Kernel;
using UnityEngine;

namespace GartaLin.Classes
{
    public class NightEntity : Entity
    {
        public Shader shader;

        public void Setup1()
        {
            this.StopAllCoroutines();
            StartCoroutine(_Setup(1, 0.8f));
        }

        public void Setup2()
        {
            StopAllCoroutines();
            StartCoroutine(_Setup(0.8f, 0.6f));
        }

        private System.Collections.IEnumerator _Setup(float start, float end)
        {
            var nightComp = Camera.main.gameObject.GetComponent<NightEffect>();
            if (nightComp == null)
            {
                nightComp = Camera.main.gameObject.AddComponent<NightEffect>();
                nightComp.shader = shader;
                nightComp.enabled = true;
            }

            nightComp.brightness = start;
            var t = 1f;
            while (t > 0f)
            {
                // t counts down from 1, so the lerp factor rises from 0 to 1; the final assignment
                // pins the exact end value.
                t -= Time.deltaTime;
                nightComp.brightness = Mathf.Lerp(start, end, 1f - t);
                yield return null;
            }

            nightComp.brightness = end;
        }
    }
}
