/*
 * Base for map objects. At runtime it removes a child named "hint" and caches the child sprite and
 * particle renderers. While autoalign is on, each LateUpdate derives its z depth from its y
 * position and a virtual sorting layer. Entry points are stored as offsets from the transform and
 * returned in world space. Input and animator hooks are empty virtuals for subclasses to fill.
 */
using UnityEngine;
using System.Collections;
using uFrame.Kernel;
using System.Collections.Generic;

namespace GartaLin
{
    public class MapEntity : Entity
    {
        /// <summary>
        /// Seven virtual layers whose index scales the z offset in SetupZ; DEFAULT has index 3.
        /// </summary>
        public enum eVirtualSortingLayer
        {
            DEFAULT_MINUS_3,
            DEFAULT_MINUS_2,
            DEFAULT_MINUS_1,
            DEFAULT,
            DEFAULT_PLUS_1,
            DEFAULT_PLUS_2,
            DEFAULT_PLUS_3
        }

        private const float c_layer_size = 20f;
        private System.Collections.IEnumerator hintEnumerator;

        [UnityEngine.SerializeField]
        [UnityEngine.HideInInspector]
        public Vector3[] enterPoints = new Vector3[3];
        protected SpriteRenderer[] spriteRenderers;
        protected ParticleSystemRenderer[] particleSystemRenderers;
        protected bool isNeedAutoalign = true;

        public eVirtualSortingLayer sortingLayer = eVirtualSortingLayer.DEFAULT;

        public override void Awake()
        {
            // Outside play mode both base.Awake and the renderer caching are skipped, so the
            // renderer arrays stay null there.
            if (Application.isPlaying)
            {
                if (this.transform.FindChild("hint") != null)
                {
                    Destroy(this.transform.FindChild("hint").gameObject);
                }

                base.Awake();
                spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
                particleSystemRenderers = GetComponentsInChildren<ParticleSystemRenderer>();
            }
        }

        public void ToggleAutoalign(bool flag)
        {
            isNeedAutoalign = flag;
        }

        public void LateUpdate()
        {
            if (isNeedAutoalign && Application.isPlaying)
            {
                SetupZ();
            }
        }

        public void SetMapLayer(int layer)
        {
            // The int is cast directly to the enum, so 3 gives DEFAULT.
            this.sortingLayer = (eVirtualSortingLayer)layer;
        }

        public void SetupZ()
        {
            var pos = this.transform.position;
            // z = -100 + y - layerIndex * 20; e.g., y = 5 on DEFAULT gives -100 + 5 - 60 = -155.
            // One layer step shifts z by 20, more than any y difference under 20.
            pos.z = -100f + pos.y - (int)this.sortingLayer * c_layer_size;
            this.transform.position = pos;
        }

        public virtual void OnInputEnter() { }
        public virtual void OnInputExit() { }
        public virtual void OnInputDown() { }
        public virtual void OnInputDownAlternate() { }

        public virtual Vector3 GetPosition()
        {
            return this.transform.position;
        }

        public virtual GameObject GetGameObject()
        {
            return this.gameObject;
        }

        public virtual void OnAnimatorEvent(string ev)
        {
        }

        /// <summary>
        /// An out-of-range idx falls back to the first entry point, and an empty array falls back
        /// to the entity's own position.
        /// </summary>
        public UnityEngine.Vector3 GetEntryPoint(int idx)
        {
            if (idx > -1 && idx < enterPoints.Length)
            {
                return enterPoints[idx] + transform.position;
            }
            else if (enterPoints.Length > 0)
            {
                return enterPoints[0] + transform.position;
            }

            return transform.position;
        }

        public bool HaveEntryPoint(int idx)
        {
            // A zero offset counts as no entry point, although GetEntryPoint would still return
            // the object's position for it.
            return idx > -1 && idx < enterPoints.Length && enterPoints[idx] != Vector3.zero;
        }
    }
}
