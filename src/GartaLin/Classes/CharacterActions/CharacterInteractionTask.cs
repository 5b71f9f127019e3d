/*
 * Plays one work session of a character on its current task's target. Duration comes from the
 * target's interact count, and elapsed time grows by deltaTime times the character's interaction
 * speed. A "hit" event reaches the target once per unit of elapsed time. Only the worker in slot 0
 * reports progress, starts the work sound and, at the end, carries a cloned copy of what the
 * target produces.
 */
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Classes.CharacterActions
{
    /// <summary>
    /// Работа над целью: анимация "action" на время actiontime (не меньше одного удара в секунду),
    /// удары ("hit") цели, прогресс, звук работы; в конце первый рабочий берет то, что цель дает.
    /// </summary>
    public class CharacterInteractionTask : BrainTask
    {
        private Task task;
        private float duration;
        private float elapsed;
        private float nextHit;
        private AudioPoolable loopSound;

        public override void Start()
        {
            base.Start();
            task = character.GetCurrentTask();
            // Never shorter than 1, so elapsed / duration never divides by zero, and an interact
            // count of 0 still takes one unit.
            duration = Mathf.Max(task.target.GetInteractCount(), 1f);
            elapsed = 0f;
            // Hits fall at 0.5, 1.5, 2.5 and so on; with duration 3 and short frames there are
            // three hits. At most one hit is sent per Update, so a long frame delays the rest.
            nextHit = 0.5f;
            character.mover.LookAt(task.target.GetPosition());
            var animator = character.GetComponent<Animator>();
            if (animator != null)
            {
                animator.SetBool("action", true);
            }
            var target = task.target as ResourceMapEntity;
            if (target != null && task.slotIndex == 0 && !string.IsNullOrEmpty(target.GetInteractSoundKey()))
            {
                var sound = SoundManager.GetInstance().PlaySound(target.GetInteractSoundKey(), target.GetInteractSoundMode() == eSoundMode.SOUND_LOOP);
                // Only a looping sound is kept, so that Stop can end it; a one-shot sound is left
                // to finish by itself.
                loopSound = target.GetInteractSoundMode() == eSoundMode.SOUND_LOOP ? sound : null;
            }
        }

        public override bool Update()
        {
            elapsed += Time.deltaTime * character.GetInteractionSpeed();
            if (elapsed >= nextHit)
            {
                nextHit += 1f;
                task.target.OnWorkerAnimatorEvent("hit");
            }
            var target = task.target as ResourceMapEntity;
            if (target != null && task.slotIndex == 0)
            {
                target.OnTaskProgress(elapsed / duration);
            }
            if (elapsed < duration)
            {
                return false;
            }
            if (task.slotIndex == 0)
            {
                var produce = task.target.GetProduce();
                var bag = new Resource[produce.Length];
                for (int i = 0; i < produce.Length; i++)
                {
                    bag[i] = produce[i].Clone();
                }
                (character as WorkerEntity).SetCarrying(bag);
            }
            return true;
        }

        public override void SendEvent(string ev)
        {
            base.SendEvent(ev);
            task.target.OnWorkerAnimatorEvent(ev);
        }

        public override void Stop()
        {
            base.Stop();
            var animator = character.GetComponent<Animator>();
            if (animator != null)
            {
                animator.SetBool("action", false);
            }
            if (loopSound != null)
            {
                loopSound.Stop();
                loopSound = null;
            }
        }
    }
}
