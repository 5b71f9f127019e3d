/*
 * When the task finishes, spawns a copy of spellStarPrefab at this position carrying points and
 * starts its flight. The base finish logic runs afterwards.
 */
using uFrame.Kernel;
using UnityEngine;

namespace GartaLin.Classes
{
    public class SpellRestoreEntity : ResourceRepairable
    {
        public SpellStarEntity spellStarPrefab;
        public int points = 50;

        public override void OnTaskFinished()
        {
            // Each finish creates a new instance rather than reusing a pooled one.
            var star = Instantiate(spellStarPrefab.gameObject).GetComponent<SpellStarEntity>();

            star.transform.position = transform.position;
            star.points = points;

            star.Run();

            base.OnTaskFinished();
        }
    }
}
