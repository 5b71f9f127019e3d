/*
 * Map entity that is pushed to z = -1000 on Awake and takes its auto-align setting from the
 * inspector flag enableAutoAlign. Remove fades the child sprite's alpha from 1 to 0 over about one
 * second, then deactivates the object.
 */
using System.Collections;
using UnityEngine;

namespace GartaLin.Classes
{
    public class RoofEntity : MapEntity
    {
        public bool enableAutoAlign;

        SpriteRenderer sprite;
        public RoofEntity() : base()
        {
        }

        public override void Awake()
        {
            base.Awake();
            sprite = GetComponentInChildren<SpriteRenderer>();
            this.isNeedAutoalign = this.enableAutoAlign;
            var pos = transform.position;
            pos.z = -1000f;
            transform.position = pos;
        }

        public void Remove()
        {
            StartCoroutine(_Remove());  
        }

        private IEnumerator _Remove()
        {
            // Without a sprite there is nothing to fade, so the object is hidden at once.
            if (sprite == null)
            {
                gameObject.SetActive(false);
            }
            else
            {
                float t = 1f;
                // Alpha falls by deltaTime each frame. RGB is forced to white, so any tint is lost
                // during the fade.
                while (t > 0f)
                {
                    t -= Time.deltaTime;
                    sprite.color = new Color(1, 1, 1, t);

                    yield return null;
                }
                gameObject.SetActive(false);
            }
        }
    }
}
