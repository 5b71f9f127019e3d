/*
 * A living building that also counts as a moveable character. It reports a fixed animator speed of
 * 1 and its inspector-set moveSpeed, default 5, as its current speed.
 */
using GartaLin.Interfaces;
using UnityEngine;

namespace GartaLin.Classes
{
    public class HeroMovingBuilding : LivingBuilding, IMoveableCharacter
    {
        public float moveSpeed = 5;

        #region IMoveableCharacter implementation

        public float GetAnimatorSpeed()
        {
            return 1;
        }

        public float GetCurrentSpeed()
        {
            return moveSpeed;
        }

        #endregion
    }
}
