/*
 * A map character that owns a Brain task queue and a Mover. Each update and each animator event
 * goes to the brain after the base class handles it. The speed, hint and task getters are virtual
 * defaults for subclasses.
 */
using GartaLin.Interfaces;
using UnityEngine;

namespace GartaLin.Classes
{
    /// <summary>
    /// Персонаж на карте: очередь задач (Brain) и движение (Mover).
    /// </summary>
    public class CharacterEntity : MapEntity, IMoveableCharacter
    {
        public Brain brain;
        public Mover mover;

        public override void Awake()
        {
            base.Awake();
            mover = GetComponent<Mover>();
            // Reuses a Mover already on the object or adds one, so mover is set after Awake.
            if (mover == null) mover = gameObject.AddComponent<Mover>();
            // The brain exists only after Awake, and OnUpdate and OnAnimatorEvent depend on it.
            brain = new Brain(this);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            brain.Update();
        }

        public override void OnAnimatorEvent(string ev)
        {
            base.OnAnimatorEvent(ev);
            brain.SendEvent(ev);
        }

        public virtual float GetCurrentSpeed()
        {
            return mover.speed;
        }

        public virtual float GetAnimatorSpeed()
        {
            return 1f;
        }

        public virtual float GetInteractionSpeed()
        {
            return 1f;
        }

        /// <summary>
        /// Returns null by default; CharacterWaitOthersTask treats null as finished waiting.
        /// </summary>
        public virtual Task GetCurrentTask()
        {
            return null;
        }

        public virtual Vector3 GetHintPosition()
        {
            return transform.position + Vector3.up;
        }
    }
}
