/*
 * Fades a sprite's alpha toward TargetAlpha using unscaled time, so the fade ignores time scale,
 * and only after the kernel is loaded. It starts fully transparent; callers set TargetAlpha to
 * show or hide it.
 */
using UnityEngine;
using uFrame.Kernel;

namespace Assets.Game.Classes
{
    public class TutorialBlackScreen : MonoBehaviour
    {
        private const float show_speed_c = 3f;

        private SpriteRenderer spriteRenderer;
        private float targetAlpha;
        private Color mColor;

        public float TargetAlpha
        {
            private get { return targetAlpha;  }
            set { targetAlpha = value; }
        }

        // Use this for initialization
        public void Awake ()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            mColor = spriteRenderer.color;

            targetAlpha = 0;
            mColor.a = targetAlpha;
            spriteRenderer.color = mColor;
        }

        // Update is called once per frame
        public void Update ()
        {
            if (uFrameKernel.IsKernelLoaded)
            {
                if (mColor.a != TargetAlpha)
                {
                    // At 3 units per second, a full fade from 0 to 1 takes about a third of a
                    // second, and the clamp keeps alpha within 0..1.
                    if (mColor.a > TargetAlpha)
                        mColor.a -= Time.unscaledDeltaTime * show_speed_c;
                    else
                        mColor.a += Time.unscaledDeltaTime * show_speed_c;
                    mColor.a = Mathf.Clamp01(mColor.a);
                    spriteRenderer.color = mColor;
                }
            }
        }
    }

}
