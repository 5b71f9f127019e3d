/*
 * Reveals a group of child objects by fading their sprites in. Show gathers the sprite renderers
 * under each direct child, sets their alpha to zero, activates the group and starts a coroutine
 * that raises alpha to one over about a second.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GartaLin.Classes
{
    public class ResourceGroupEntity : Entity
    {
        public override void Awake()
        {
            base.Awake();
        }

        public void Show()
        {
            //get child items
            Transform[] allTransforms = new Transform[this.transform.childCount];
            for (int i = 0; i < allTransforms.Length; i++) allTransforms[i] = this.transform.GetChild(i);

            List<SpriteRenderer> spriteRenderers = new List<SpriteRenderer>();

            //get color sprites
            foreach (Transform tr in allTransforms)
            {
                // Includes renderers under inactive parents, but keeps only those whose own object
                // is active and whose tint is exactly opaque white, so tinted or half-transparent
                // sprites are left as they are.
                SpriteRenderer[] renderers = tr.GetComponentsInChildren<SpriteRenderer>(true)
                                                    .Where(x => x.gameObject.activeSelf &&
                                                                x.color == Color.white).ToArray();
                spriteRenderers.AddRange(renderers);
            }

            //clear alpha for all sprites
            for (int i = 0; i < spriteRenderers.Count; i++)
            {
                spriteRenderers[i].color = new Color(1f, 1f, 1f, 0f);
            }

            //activate all
            gameObject.SetActive(true);

            //fade in
            StartCoroutine(FadeInSprites(spriteRenderers));
        }

        /// <summary>
        /// Clamping lets the last step land exactly at alpha 1. The null checks skip renderers
        /// destroyed during the fade.
        /// </summary>
        private IEnumerator FadeInSprites(List<SpriteRenderer> renderers)
        {
            float t = 0f;
            while (t < 1)
            {
                t += Time.deltaTime;
                t = Mathf.Clamp01(t);
                for (int i = 0; i < renderers.Count; i++)
                {
                    if(renderers[i] != null)
                    {
                        renderers[i].color = new Color(1f, 1f, 1f, t);
                    }
                }
                yield return null;
            }
        }
    }

}
