/*
 * Adds a one-call extension that asks a component's GameObject to flash its highlight.
 */
using UnityEngine;

namespace GartaLin.Classes
{
    public static class HighlightExtensions
    {
        /// <summary>Вспышка подсветки объекта (Highlighter): мигание шейдером.</summary>
        public static void AnimateShaderHighlight(this Component target)
        {
            // DontRequireReceiver avoids an error when no component on the object has
            // PunchHighlight.
            target.SendMessage("PunchHighlight", SendMessageOptions.DontRequireReceiver);
        }
    }
}
