/*
 * Creates the GameObjects and components that the scene builders wire up in code instead of in the
 * editor. Every helper ends in Object, and the UI helpers go through Ui first, so a change to
 * Object or Ui reaches all of them. Each helper returns the new component or object so that
 * callers can set its fields right away.
 */
using System.Linq;
using GartaLin.Components;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// What the Unity editor gives a scene: objects, UI elements and components with their inspector fields.
    /// </summary>
    public static class Build
    {
        public static GameObject Object(string name, Transform parent = null, float x = 0, float y = 0)
        {
            var go = new GameObject(name);
            // The parent is set before the position, so x and y are local to the parent; with no
            // parent they are world coordinates.
            if (parent != null) go.transform.SetParent(parent);
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        /// <summary>
        /// Adds T to a new object at the origin and returns that component rather than the
        /// GameObject.
        /// </summary>
        public static T Object<T>(string name, Transform parent = null) where T : Component
        {
            return Object(name, parent).AddComponent<T>();
        }

        /// <summary>A UI element (RectTransform) of the given size.</summary>
        public static GameObject Ui(string name, Transform parent, float width = 0, float height = 0)
        {
            var go = Object(name, parent);
            go.AddComponent<RectTransform>().sizeDelta = new Vector2(width, height);
            return go;
        }

        /// <summary>A text whose initial text is a translation key, translated by the game's TextTranslated.</summary>
        public static Text Label(Transform parent, string name, string key)
        {
            var text = Ui(name, parent).AddComponent<Text>();
            text.text = key;
            text.gameObject.AddComponent<TextTranslated>();
            return text;
        }

        public static Text Text(Transform parent, string name, string text = "")
        {
            var label = Ui(name, parent).AddComponent<Text>();
            label.text = text;
            return label;
        }

        public static Image Image(Transform parent, string name, string sprite = null)
        {
            var image = Ui(name, parent).AddComponent<Image>();
            if (sprite != null) image.sprite = Sprite(sprite);
            return image;
        }

        public static Button Button(Transform parent, string name, string key, UnityAction onClick)
        {
            return Button<Button>(parent, name, key, onClick);
        }

        public static T Button<T>(Transform parent, string name, string key, UnityAction onClick) where T : Button
        {
            // Buttons start at 100 by 30, and the Image is added before the button component.
            var go = Ui(name, parent, 100, 30);
            go.AddComponent<Image>();
            var button = go.AddComponent<T>();
            // A null listener leaves the button with no click handler, which is how the castle's
            // buy buttons are built.
            if (onClick != null) button.onClick.AddListener(onClick);
            // A null key gives a button with no child label; otherwise the label is a child named
            // "Text".
            if (key != null) Label(go.transform, "Text", key);
            return button;
        }

        public static InputField Input(Transform parent, string name)
        {
            var go = Ui(name, parent, 200, 30);
            // The InputField's child text is named "Text" and starts empty, and it is created
            // before the InputField itself.
            Text(go.transform, "Text");
            return go.AddComponent<InputField>();
        }

        /// <summary>A window: a UI element with its CanvasGroup and the window component.</summary>
        public static T Window<T>(string name, Transform parent) where T : Component
        {
            var go = Ui(name, parent, 600, 400);
            go.AddComponent<CanvasGroup>();
            return go.AddComponent<T>();
        }

        /// <summary>Blank art named after its path.</summary>
        public static Sprite Sprite(string name)
        {
            // Each sprite is a 4 by 4 texture named after the path, covering the whole texture
            // with its pivot at the centre, so two calls with the same path give two distinct
            // sprites.
            return UnityEngine.Sprite.Create(new Texture2D(4, 4) { name = name }, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        }

        public static AudioClip[] Clips(params string[] names)
        {
            // There is one clip per name, in the order given; with no names the result is an empty
            // array.
            return names.Select(n => new AudioClip { name = n }).ToArray();
        }

        public static Camera Camera()
        {
            var camera = Object<Camera>("Main Camera");
            camera.tag = "MainCamera";
            return camera;
        }
    }
}
