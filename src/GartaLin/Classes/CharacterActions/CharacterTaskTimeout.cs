/*
 * Finishes once the given number of seconds, counted in Time.deltaTime, has passed; zero or a
 * negative value ends it on its first Update.
 */
using UnityEngine;

namespace GartaLin.Classes.CharacterActions
{
    /// <summary>
    /// Ждет заданное время.
    /// </summary>
    public class CharacterTaskTimeout : BrainTask
    {
        private float timeout;

        public CharacterTaskTimeout(float timeout)
        {
            this.timeout = timeout;
        }

        public override bool Update()
        {
            timeout -= Time.deltaTime;
            return timeout <= 0f;
        }
    }
}
