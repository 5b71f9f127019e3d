/*
 * Pooled label that shows a resource's icon and count and follows a target object at heightOffset
 * above it. Awake must run before Setup, which writes to the cached TextMesh and SpriteRenderer.
 * LateUpdate repositions the label after the frame's Update calls have moved the target. Releasing
 * the label to the pool clears target, so it stops following.
 */
using System;
using UnityEngine;
using GartaLin.Utils;

namespace GartaLin.Classes
{
    public class ResourceUnderHeadEntity :Entity
    {
        TextMesh textMesh;
        SpriteRenderer sprite;
        
        public GameObject target;
        public Resource resource;
        public float heightOffset = 0.1f;

        public ResourceUnderHeadEntity() : base()
        {
        }

        public override void Awake()
        {
            base.Awake();

            textMesh = GetComponentInChildren<TextMesh>();
            sprite = GetComponentInChildren<SpriteRenderer>();
        }

        public void Setup(GameObject target, Resource resource)
        {
            this.target = target;
            this.resource = resource;
            textMesh.text = resource.Count.ToString();
            // The icon is looked up by path, using the lower-cased type name under
            // Icons/SimpleResources/.
            sprite.sprite = SpriteDatabase.GetSprite("Icons/SimpleResources/" + resource.Type.ToString().ToLower());
            UpdatePosition();
        }

        public override void OnPoolFetch()
        {
            base.OnPoolFetch();
        }

        public override void OnPoolRelease()
        {
            base.OnPoolRelease();
            target = null;
            resource = null;
        }

        public void UpdatePosition()
        {
            // With no target, the label keeps its last position.
            if (target != null)
            {
                transform.position = target.transform.position + Vector3.up * heightOffset;
            }
        }

        public void LateUpdate()
        {
            UpdatePosition();
        }
    }
}
