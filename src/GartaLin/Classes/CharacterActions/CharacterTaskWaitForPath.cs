/*
 * Each Update publishes a new PathRequestEvent from the character to the target. The task finishes
 * only when the result is set, valid and not blocked; an unanswered request counts as no path.
 */
using UnityEngine;

namespace GartaLin.Classes.CharacterActions
{
    /// <summary>
    /// Ждет, пока к цели не появится свободная дорога.
    /// </summary>
    public class CharacterTaskWaitForPath : BrainTask
    {
        private GameObject target;

        public CharacterTaskWaitForPath(GameObject target)
        {
            this.target = target;
        }

        public override bool Update()
        {
            var request = new PathRequestEvent { from = character.gameObject, to = target };
            character.Publish(request);
            return request.result != null && request.result.IsValid() && !request.result.IsBlocked();
        }
    }
}
