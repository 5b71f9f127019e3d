using UnityEngine;

namespace GartaLin
{
    public static class GameObjectExtensions
    {
        /// <summary>Включает или выключает все компоненты типа T объекта и его детей.</summary>
        public static void ToggleComponents<T>(this GameObject go, bool flag) where T : Renderer
        {
            foreach (var component in go.GetComponentsInChildren<T>(true))
            {
                component.enabled = flag;
            }
        }
    }
}
