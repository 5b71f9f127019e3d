/*
 * Pooled marker shown over a task target. SetNormal picks the normal or queued sprite. An optional
 * child TextMesh shows the queue index, blank for zero or less. After each fetch, the material's
 * _ClipFactor rises from 0 toward 1 at clipSpeed per second, and the Animator restarts its start
 * state when layer 0 has one.
 */
using UnityEngine;

namespace GartaLin.Classes
{
    public class TaskMarkerEntity : Entity      {
        public Sprite normal;
        public Sprite queued;
        public ITaskTarget target;
        Material material;
        /// <summary>
        /// At clipSpeed 5 the clip animation takes about 0.2 s.
        /// </summary>
        float clipFactor = 0,
              clipSpeed = 5f;
        SpriteRenderer spriteRenderer;
        TextMesh text;

        public TaskMarkerEntity() : base()
        {
        }

        public void Awake()
        {
            // _ClipFactor starts at 0 so the marker begins fully clipped.
            material = GetComponent<SpriteRenderer>().material;
            material.SetFloat("_ClipFactor", 0f);
            spriteRenderer = GetComponent<SpriteRenderer>();

            text = GetComponentInChildren<TextMesh>();
            
            if (text != null)
            {
                text.text = string.Empty;
            }
        }

        public void SetNormal(bool flag)
        {
            spriteRenderer.sprite = flag ? normal : queued;
        }

        public void SetIndex(int idx)
        {
            if (text != null)
            {
                // An index of 0 or below clears the text instead of showing a number.
                if (idx > 0)
                {
                    text.text = idx.ToString();
                }
                else
                {
                    text.text = string.Empty;
                }
            }
        }

        public override void OnPoolFetch()
        {
            base.OnPoolFetch();
            // Only jumps to start if layer 0 has that state; a zero-second cross-fade switches
            // immediately.
            if (GetComponent<Animator>().HasState(0, Animator.StringToHash("start")))
            {
                GetComponent<Animator>().CrossFadeInFixedTime("start", 0f);
            }
            clipFactor = 0f;
        }

        public virtual void Update()
        {
            // Updates stop once the value reaches 1, so the last value written can slightly exceed
            // 1, for example 0.98 + 0.05.
            if (clipFactor < 1f)
            {
                clipFactor += Time.deltaTime*clipSpeed;
                material.SetFloat("_ClipFactor", clipFactor);
            }
        }

        public override void OnPoolRelease()
        {
            base.OnPoolRelease();
            target = null;
        }
    }
}
