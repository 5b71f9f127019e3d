/*
 * Scrolls a horizontal ScrollRect so that the given item sits at the matching point of the scroll
 * range. Other objects call it with the CenterOnItem message.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Components
{
    /// <summary>
    /// Прокручивает ScrollRect так, чтобы элемент оказался посередине (сообщение "CenterOnItem").
    /// </summary>
    public class UIScrollRectCenter : MonoBehaviour
    {
        public void CenterOnItem(RectTransform item)
        {
            float min = float.MaxValue, max = float.MinValue;
            // The item is one of its parent's children, so its own x is part of the range.
            foreach (Transform sibling in item.parent)
            {
                min = Mathf.Min(min, sibling.localPosition.x);
                max = Mathf.Max(max, sibling.localPosition.x);
            }
            // With children at x 0 and 400 and the item at 100, the position is 100 / 400 = 0.25;
            // a single child makes max equal min, which gives 0.
            GetComponent<ScrollRect>().horizontalNormalizedPosition = max > min ? (item.localPosition.x - min) / (max - min) : 0f;
        }
    }
}
