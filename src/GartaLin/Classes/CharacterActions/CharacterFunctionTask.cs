/*
 * Calls the given function with the owning character when the task starts. The inherited Update
 * returns true, so the task is done in that same Brain.Update.
 */
using System;

namespace GartaLin.Classes.CharacterActions
{
    /// <summary>
    /// Вызывает функцию и сразу заканчивается.
    /// </summary>
    public class CharacterFunctionTask : BrainTask
    {
        private Action<CharacterEntity> function;

        public CharacterFunctionTask(Action<CharacterEntity> function)
        {
            this.function = function;
        }

        public override void Start()
        {
            base.Start();
            function(character);
        }
    }
}
