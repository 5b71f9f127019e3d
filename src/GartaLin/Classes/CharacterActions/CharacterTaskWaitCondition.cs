/*
 * Finishes on the first Update in which the condition, called with the owning character, returns
 * true; it is checked on every Update.
 */
using System;

namespace GartaLin.Classes.CharacterActions
{
    /// <summary>
    /// Ждет, пока условие не станет верным.
    /// </summary>
    public class CharacterTaskWaitCondition : BrainTask
    {
        private Func<CharacterEntity, bool> condition;

        public CharacterTaskWaitCondition(Func<CharacterEntity, bool> condition)
        {
            this.condition = condition;
        }

        public override bool Update()
        {
            return condition(character);
        }
    }
}
