/*
 * Fades a sprite's alpha toward a target. Fade only records the target, and Update eases the alpha
 * a step each frame until it is close enough to snap.
 */
using UnityEngine;

namespace GartaLin.Components
{
    /// <summary>
    /// Плавно меняет прозрачность спрайта по сообщению "Fade".
    /// </summary>
    public class SpriteFader : MonoBehaviour
    {
        public float speed = 2f;

        private SpriteRenderer spriteRenderer;
        private float target;
        private bool fading;

        public void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        public void Fade(float alpha)
        {
            target = alpha;
            fading = true;
        }

        public void Update()
        {
            if (!fading)
            {
                return;
            }
            var color = spriteRenderer.color;
            // With speed 2 at 60 frames per second, the factor is about 0.0167 × 8 ≈ 0.13, so each
            // frame closes roughly 13% of the gap; Clamp01 stops a long frame from overshooting.
            color.a = Mathf.Lerp(color.a, target, Mathf.Clamp01(Time.deltaTime * speed * 4f));
            // Without this snap, Lerp would only keep approaching the target and fading would
            // never end.
            if (Mathf.Abs(color.a - target) < 0.01f)
            {
                color.a = target;
                fading = false;
            }
            spriteRenderer.color = color;
        }
    }
}
