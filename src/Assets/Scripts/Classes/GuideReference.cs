/*
 * A MonoBehaviour that lets a scene object point at a GuideAsset of sprites.
 */
using UnityEngine;

namespace GartaLin.Classes
{
    public class GuideReference : MonoBehaviour
    {
        public GuideAsset asset;
    }
}
