/*
 * Caches one Sprite per Resources path. Each sprite is created on its first request from the whole
 * texture, with the pivot at the centre.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GartaLin.Utils
{
    /// <summary>
    /// Спрайты по пути в Resources.
    /// </summary>
    public class SpriteDatabase
    {
        private static Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        public static Sprite GetSprite(string path)
        {
            Sprite sprite;
            // A path whose resource is missing or is not a Texture2D is cached as null too, so
            // later calls return null without loading again.
            if (!sprites.TryGetValue(path, out sprite))
            {
                var texture = Resources.Load(path) as Texture2D;
                sprite = texture != null ? Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)) : null;
                sprites[path] = sprite;
            }
            return sprite;
        }
    }
}
