/*
 * Gives each tree a random tint, scale and horizontal flip once per object instance, and in play
 * mode sways it by feeding a sine wave into the material's _Skew property. ExecuteInEditMode makes
 * Awake run in the editor too. The stored _instanceId keeps a tree from being randomized again on
 * each reload, while a duplicated object gets a new instance ID and is randomized afresh.
 */
using UnityEngine;
using GartaLin.Services;

namespace GartaLin.Components {
   [ExecuteInEditMode]
   public class Tree : MapEntity {
      [HideInInspector]
      public int _instanceId;

      public float scaleAmount = 1f;
      public float skewAmount = 2f;

      public float rndScaleAmount = 0f;

      public float rndColorAmount = 0f;

      public bool isRndFlip;

      private SpriteRenderer renderer;

      Material material;

      public override void Awake() {
         base.Awake();
         renderer = GetComponent<SpriteRenderer>();

         if (_instanceId == 0 || _instanceId != GetInstanceID()) {
            if (rndColorAmount > 0f) {
               renderer.color = new Color(UnityEngine.Random.Range(1f - rndColorAmount, 1f), UnityEngine.Random.Range(1f - rndColorAmount, 1f), UnityEngine.Random.Range(1f - rndColorAmount, 1f));
            }

            // Scale is set only when scaleAmount is not 1. For example, scaleAmount 1.2 with
            // rndScaleAmount 0.4 gives a uniform scale between 1.0 and 1.4. With rndColorAmount
            // 0.2, each colour channel falls between 0.8 and 1.
            if (System.Math.Abs(scaleAmount - 1f) > Mathf.Epsilon) {
               var scale = Vector3.one * UnityEngine.Random.Range(scaleAmount - rndScaleAmount / 2f, scaleAmount + rndScaleAmount / 2f);
               if (isRndFlip && UnityEngine.Random.Range(0f, 1f) < 0.5f) {
                  scale.x = scale.x * -1f;
               }

               transform.localScale = scale;
            }

            _instanceId = GetInstanceID();
         }

         if (Application.isPlaying) {
            material = renderer.material;
            material.SetFloat("_SkewHeight", renderer.sprite.pivot.y / renderer.sprite.texture.height);
         }
      }

      public override void Update() {
         if (Application.isPlaying) {
            material.SetFloat("_Skew", Mathf.Sin(Time.realtimeSinceStartup) * skewAmount);
         }
      }
  }
}
