/*
 * Marks a point on a jigsaw piece and names the neighbouring piece that should sit there.
 */
using UnityEngine;

namespace GartaLin.Classes
{
    public class JigsawPartSlot : MonoBehaviour
    {
        public JigsawPart slotObject;
    }
}
