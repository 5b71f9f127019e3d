/*
 * Makes a sprite blink after the kernel loads. It first sets the sprite fully transparent and
 * waits for the delay. Then it repeatedly fades alpha up to maxAlpha over half of blinkTime, back
 * down over the other half, and pauses for the cooldown. Awake caches the renderer, which the
 * coroutine needs.
 */
using System.Collections;
using UnityEngine;

namespace GartaLin.Classes
{
    public class AlphaSin : uFrame.Kernel.uFrameComponent
    {
        public float blinkTime = 1.0f;
        public float delay = 1.0f;
        public float cooldown = 3.0f;

        public float maxAlpha = 0.5f;
        private SpriteRenderer spriteRenderer;
		
		private void Awake()
        {
			spriteRenderer = GetComponent<SpriteRenderer>();
		}
		
        public override void KernelLoaded()
        {
            base.KernelLoaded();
            StartCoroutine(_BlinkLoop());
        }
		
        private IEnumerator _BlinkLoop()
        {
			spriteRenderer.color = new Color(1f, 1f, 1f, 0f);
	        yield return new WaitForSeconds(delay);
	        while (true)
	        {
            	// Each half-phase lasts blinkTime/2; for example, blinkTime 1 gives a 0.5 s fade
            	// in and a 0.5 s fade out.
            	var time = blinkTime/2;
            	while (time > 0)
            	{
					time -= Time.deltaTime;
					// Alpha rises linearly as time falls; with blinkTime 1, maxAlpha 0.5 and 0.25
					// s left, alpha is (1 - 0.5) * 0.5 = 0.25.
					spriteRenderer.color = new Color(1, 1, 1, (1 - (time)*2/blinkTime) * maxAlpha);
                    yield return null;
            	}

            	time = blinkTime/2;
            	while (time > 0)
            	{
					time -= Time.deltaTime;
					// The mirror of the fade-in: alpha falls from maxAlpha toward 0 as the
					// remaining time runs down.
					spriteRenderer.color = new Color(1, 1, 1, time*2/blinkTime * maxAlpha);

                    yield return null;
            	}
				
				yield return new WaitForSeconds(cooldown);
			}
        }
    }
}
