/*
 * Fills in pop-up labels through child objects found by name. The resource version shows the
 * prefix plus the count in the given color, with an icon chosen by resource type.
 */
using GartaLin.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Classes
{
    /// <summary>
    /// Всплывающее "+N ресурс" (дети "Image" и "Text").
    /// </summary>
    public class FloatResourceEntity : Entity
    {
        public void Setup(Resource resource, Color color, string prefix)
        {
            var text = transform.FindChild("Text").GetComponent<Text>();
            text.text = prefix + resource.Count;
            text.color = color;
            // The sprite path is Icons/SimpleResources/ followed by the lowercased type name.
            transform.FindChild("Image").GetComponent<Image>().sprite = SpriteDatabase.GetSprite("Icons/SimpleResources/" + resource.Type.ToString().ToLower());
        }
    }

    /// <summary>
    /// Всплывающий текст (ребенок "Text").
    /// </summary>
    public class FloatTextEntity : Entity
    {
        public void Setup(string text)
        {
            transform.FindChild("Text").GetComponent<Text>().text = text;
        }
    }
}
