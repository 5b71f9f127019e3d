/*
 * Walks the character to a GameObject through its mover and finishes once the mover has no target
 * left.
 */
namespace GartaLin.Classes.CharacterActions
{
    public enum MOVE_TO_MODE
    {
        MOVE_TO_ENTRY,
        MOVE_TO_POINT
    }

    /// <summary>
    /// Идет к цели по дорогам: к ее входу slot или (MOVE_TO_POINT) к самой цели.
    /// </summary>
    public class CharacterTaskMoveTo : BrainTask
    {
        private UnityEngine.GameObject target;
        private int slot;
        private MOVE_TO_MODE mode;

        public CharacterTaskMoveTo(UnityEngine.GameObject target, int slot = -1)
        {
            this.target = target;
            this.slot = slot;
        }

        /// <summary>
        /// Chains to the first constructor, so the slot here is -1. The other constructor leaves
        /// mode at MOVE_TO_ENTRY, its default value.
        /// </summary>
        public CharacterTaskMoveTo(UnityEngine.GameObject target, MOVE_TO_MODE mode) : this(target)
        {
            this.mode = mode;
        }

        public override void Start()
        {
            base.Start();
            character.mover.MoveTo(target, slot);
            if (mode == MOVE_TO_MODE.MOVE_TO_POINT)
            {
                character.mover.Push(new MoverTargetPosition(target.transform.position));
            }
        }

        public override bool Update()
        {
            return !character.mover.IsHaveTarget();
        }

        public override void Stop()
        {
            base.Stop();
            // Clearing the mover stops the walk even when the task is removed before arriving, for
            // example by Brain.Reset.
            character.mover.Clear();
        }
    }
}
