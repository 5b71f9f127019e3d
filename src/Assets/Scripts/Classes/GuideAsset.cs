/*
 * A ScriptableObject asset that holds an array of sprites for scene objects to reference.
 */
using UnityEngine;

namespace GartaLin.Classes
{
    public class GuideAsset : ScriptableObject
    {
        public Sprite[] sprites;
    }
}
