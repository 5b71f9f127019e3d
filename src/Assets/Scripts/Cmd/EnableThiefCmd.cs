/*
 * Message type whose only content is the on/off flag in state.
 */
using UnityEngine;

namespace GartaLin.Classes
{
    public class EnableThiefCmd
    {
        public bool state;
    }
}
