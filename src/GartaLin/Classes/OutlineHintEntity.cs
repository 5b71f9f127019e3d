/*
 * Shows a pulsing hint marker over a target that implements IOutlineHintable. SetTarget stores the
 * target, picks a sprite from the target's size and availability, and mirrors the marker
 * horizontally to match the target's facing. Update then pulses the scale around that width every
 * frame.
 */
using UnityEngine;
using GartaLin.Services;

namespace GartaLin.Classes
{
public class OutlineHintEntity : Entity
{
    public IOutlineHintable target;

    public Sprite smallNormal;
    public Sprite smallOrder;
    public Sprite smallUnavailable;

    public Sprite mediumNormal;
    public Sprite mediumOrder;
    public Sprite mediumUnavailable;

    public Sprite bigNormal;
    public Sprite bigOrder;
    public Sprite bigUnavailable;

    /// <summary>
    /// Signed x scale captured in SetTarget; it is negative when mirrored and is the base Update
    /// pulses around.
    /// </summary>
    private float originalScale;

    public SpriteRenderer spriteRenderer;
    private float scaleAmount=0.05f;
    private float speed = 5f;

    public override void Awake()
    {
        base.Awake();
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void SetTarget(IOutlineHintable target, bool dynamic = false)
    {
        this.target = target;
        UpdateSprite();
        var newScale = transform.localScale;
        // Keeps the marker's own x magnitude but copies the sign of the target's x scale; the
        // target must be a MonoBehaviour for the cast to work.
        newScale.x = Mathf.Abs(newScale.x) * Mathf.Sign(((target as MonoBehaviour).transform.localScale.x));
        transform.localScale = newScale;
        originalScale = transform.localScale.x;
    }

    public override void Update()
    {
        base.Update();
        // Scale swings by ±0.05 around originalScale at 5 radians per second of unscaled real
        // time, so the pulse continues while game time is paused. Y and z are forced positive, so
        // only x keeps the mirror sign.
        Vector3 newScale = (originalScale + Mathf.Sin(Time.realtimeSinceStartup * speed) * scaleAmount) * Vector3.one;
        newScale.y = Mathf.Abs(newScale.y);
        newScale.z = Mathf.Abs(newScale.z);
        transform.localScale = newScale;
    }

    public void UpdateSprite()
    {
        var availableStatus = target.IsOutlineAvailable();
        var hintType = target.GetHintType();

        // Size picks the sprite set; within it ORDER maps to the order sprite, PENDING to the
        // normal one and any other status to unavailable. A hint type outside the three leaves the
        // sprite unchanged.
        switch(hintType)
        {
            case eHintType.SMALL:
            switch(availableStatus)
            {
                case eAvailableStatus.ORDER:
                spriteRenderer.sprite = smallOrder;
                break;
                case eAvailableStatus.PENDING:
                spriteRenderer.sprite = smallNormal;
                break;
                default:
                spriteRenderer.sprite = smallUnavailable;
                break;
            }
            break;

            case eHintType.MEDIUM:
            switch(availableStatus)
            {
                case eAvailableStatus.ORDER:
                spriteRenderer.sprite = mediumOrder;
                break;
                case eAvailableStatus.PENDING:
                spriteRenderer.sprite = mediumNormal;
                break;
                default:
                spriteRenderer.sprite = mediumUnavailable;
                break;
            }
            break;

            case eHintType.BIG:
            switch(availableStatus)
            {
                case eAvailableStatus.ORDER:
                spriteRenderer.sprite = bigOrder;
                break;
                case eAvailableStatus.PENDING:
                spriteRenderer.sprite = bigNormal;
                break;
                default:
                spriteRenderer.sprite = bigUnavailable;
                break;
            }
            break;
        }

    }
}
}
