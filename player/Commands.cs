/*
 * Turns each typed line into simulated player input or a printout of the scene. Run splits a line
 * into a verb and up to two arguments and dispatches it; any verb it does not know goes whole to
 * WBConsole.Execute. The pointer and key commands set Input state and call Engine.Frame between
 * steps, so a press and its release fall in separate frames. Look walks the scene from its root
 * objects, and Print, Describe and State build one indented line per visible object. Each child's
 * text is written to a buffer first, so a parent is printed only when it, or something below it,
 * shows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The typed commands: the pointer and keys as a player would use them, waiting, and `look` at the screen.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// Every echo, error message and Look listing goes to this writer; a bad command prints a
        /// message instead of throwing.
        /// </summary>
        readonly TextWriter output;

        public Commands(TextWriter output)
        {
            this.output = output;
        }

        public void Run(string line)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without an echo, so scripts can
            // hold comments.
            if (line.Length == 0 || line.StartsWith("#")) return;
            output.WriteLine("> " + line);
            // The line splits into at most three parts: verb, first argument, and the rest left
            // whole, so "type name hello world" gives the text "hello world". RemoveEmptyEntries
            // means repeated spaces give no empty arguments.
            var parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            var arg = parts.Length > 1 ? parts[1] : null;
            switch (parts[0])
            {
                // "click name hold" leaves the left button down until a later "release".
                case "click": Click(arg, 0, parts.Length > 2 && parts[2] == "hold"); break;
                case "rclick": Click(arg, 1); break;
                case "hover": Hover(arg, parts.Length > 2 ? parts[2] : null); break;
                // Lifts only the left button, then advances a frame so the release is seen.
                case "release": Input.ReleaseButton(0); Engine.Frame(); break;
                case "press": Press(arg); break;
                case "key": Key(arg); break;
                case "type": Type(arg, parts.Length > 2 ? parts[2] : ""); break;
                // With no argument, waits one second.
                case "wait": Wait(arg ?? "1"); break;
                case "look": Look(arg); break;
                // Any other verb passes the full trimmed line, including the verb, to
                // WBConsole.Execute.
                default: GartaLin.Services.WBConsole.Execute(line); break;
            }
        }

        GameObject Find(string name)
        {
            // A missing argument counts as not found. The message is printed and every caller
            // returns on null, so a command on a missing object does nothing more.
            var go = name == null ? null : GameObject.Find(name);
            if (go == null) output.WriteLine("no object " + name);
            return go;
        }

        static Vector3 PointOf(GameObject go)
        {
            var collider = go.GetComponent<Collider2D>();
            // Aims at the centre of the 2D collider's bounds when there is one; otherwise it uses
            // the transform position.
            return collider != null ? collider.bounds.center : go.transform.position;
        }

        void Click(string name, int button, bool hold = false)
        {
            var go = Find(name);
            if (go == null) return;
            Input.mousePosition = PointOf(go);
            // Move, press and release each get their own frame, so they are seen in that order.
            Engine.Frame();
            Input.PressButton(button);
            Engine.Frame();
            if (!hold) Input.ReleaseButton(button);
        }

        void Hover(string name, string y)
        {
            // Two numbers mean a raw position: "hover 120 40" puts the pointer at (120, 40, 0). If
            // either number fails to parse, the first argument is taken as an object name.
            if (y != null && float.TryParse(name, NumberStyles.Float, CultureInfo.InvariantCulture, out float px)
                && float.TryParse(y, NumberStyles.Float, CultureInfo.InvariantCulture, out float py))
            {
                Input.mousePosition = new Vector3(px, py, 0);
                Engine.Frame();
                return;
            }
            var go = Find(name);
            if (go == null) return;
            Input.mousePosition = PointOf(go);
            // Only UI objects, those with a RectTransform, also get a hover event through the
            // EventSystem; for world objects only the pointer position changes.
            if (go.transform is RectTransform) EventSystem.current.Hover(go);
            Engine.Frame();
        }

        void Press(string name)
        {
            var go = Find(name);
            if (go == null) return;
            // Down reports whether the object took the press. If it did not, no Up is sent and no
            // frame passes.
            if (!EventSystem.current.Down(go))
            {
                output.WriteLine(name + " cannot be pressed");
                return;
            }
            Engine.Frame();
            EventSystem.current.Up(go);
            Engine.Frame();
        }

        void Wait(string seconds)
        {
            // Parsed with the invariant culture, so "0.5" reads the same under any system locale;
            // the time in seconds goes to Engine.Run.
            if (float.TryParse(seconds, NumberStyles.Float, CultureInfo.InvariantCulture, out float time)) Engine.Run(time);
            else output.WriteLine("no time " + seconds);
        }

        void Key(string name)
        {
            // Names must match KeyCode members exactly, case included, such as "Escape". A null
            // name fails the parse.
            if (!Enum.TryParse(name, out KeyCode key))
            {
                output.WriteLine("no key " + name);
                return;
            }
            Input.PressKey(key);
            Engine.Frame();
        }

        void Type(string name, string text)
        {
            var go = Find(name);
            if (go == null) return;
            var field = go.GetComponent<InputField>();
            if (field == null)
            {
                output.WriteLine(name + " is not an input field");
                return;
            }
            // The text is set in one step rather than typed key by key, and then one frame passes.
            field.text = text;
            Engine.Frame();
        }

        /// <summary>Prints what is on the screen: the visible objects with their texts, images and states.</summary>
        public void Look(string name)
        {
            // With a name, only that object is listed, or nothing if it is not found. Otherwise
            // every root object in the scene is listed, found through the transforms that have no
            // parent.
            var roots = name != null ? new[] { Find(name) }.Where(go => go != null)
                : UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject);
            output.WriteLine("[" + Application.loadedLevelName + "]");
            // The roots are collected with ToList before printing. The last argument lets a named
            // UI root print with its anchored position even when nothing in it is visible.
            foreach (var root in roots.ToList()) Print(root, 0, output, name != null);
        }

        /// <summary>Writes the object and its visible children (a named UI object with its place); false when nothing of it is visible.</summary>
        static bool Print(GameObject go, int depth, TextWriter target, bool place = false)
        {
            // Inactive objects, and those under a CanvasGroup with alpha at or below zero, are
            // skipped together with all their children.
            if (!go.activeInHierarchy) return false;
            var group = go.GetComponent<CanvasGroup>();
            if (group != null && group.alpha <= 0f) return false;
            // The indent is two spaces per depth level.
            var line = new StringBuilder(new string(' ', depth * 2) + go.name);
            bool shown = Describe(go, line);
            // Children print into their own buffer. Their lines come after this object's line, and
            // only if this object is shown.
            var children = new StringWriter();
            // shown turns true if this object has any tag or any child is shown. Children never
            // get the place flag.
            foreach (Transform child in go.transform) shown |= Print(child.gameObject, depth + 1, children);
            var rect = place ? go.transform as RectTransform : null;
            // An object with nothing to say and no shown children is dropped, unless it is the
            // named UI root.
            if (!shown && rect == null) return false;
            State(go, line);
            // A position is added for the named UI root (anchored) and for objects with a Mover or
            // a 2D collider (world x, y), printed as " at (3, -1.5)".
            if (rect != null || go.GetComponent<GartaLin.Mover>() != null || go.GetComponent<Collider2D>() != null)
            {
                Vector2 at = rect != null ? rect.anchoredPosition : (Vector2)go.transform.position;
                line.Append(string.Format(CultureInfo.InvariantCulture, " at ({0:0.##}, {1:0.##})", at.x, at.y));
            }
            target.WriteLine(line);
            target.Write(children);
            return true;
        }

        /// <summary>The animator's parameters (the stand-in keeps them to itself): what it is playing.</summary>
        static readonly System.Reflection.FieldInfo AnimatorParameters = typeof(Animator).GetField("parameters", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

        /// <summary>A material's shader values (the stand-in keeps them to itself): a tree's sway, an image's flash.</summary>
        static readonly System.Reflection.FieldInfo MaterialFloats = typeof(Material).GetField("floats", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

        static bool Describe(GameObject go, StringBuilder line)
        {
            // The starting length is kept, so the return value tells whether any tag was added.
            int length = line.Length;
            var input = go.GetComponent<InputField>();
            if (input != null) line.Append(" [input \"" + input.text + "\"]");
            var button = go.GetComponent<Button>();
            if (button != null) line.Append(button.interactable ? " [button]" : " [button, disabled]");
            var text = go.GetComponent<Text>();
            // A Text on the same object as an InputField is not repeated, because the input tag
            // already shows its text.
            if (text != null && input == null && !string.IsNullOrEmpty(text.text))
            {
                line.Append(" \"" + text.text.Replace("\n", "\\n") + "\"");
                // The colour counts as red only if r > 0.7 and both g and b are below 0.3: (0.9,
                // 0.1, 0.1) prints " (red)", but (0.9, 0.4, 0.1) does not.
                if (text.color.r > 0.7f && text.color.g < 0.3f && text.color.b < 0.3f) line.Append(" (red)");
            }
            var mesh = go.GetComponent<TextMesh>();
            if (mesh != null && !string.IsNullOrEmpty(mesh.text)) line.Append(" \"" + mesh.text + "\"");
            var image = go.GetComponent<Image>();
            if (image != null && image.enabled)
            {
                // The label is the sprite's name, or else its texture size such as "64x32", or
                // else nothing.
                line.Append(" [image" + (image.sprite == null ? "" : !string.IsNullOrEmpty(image.sprite.name) ? " " + image.sprite.name
                    : image.sprite.texture != null ? " " + image.sprite.texture.width + "x" + image.sprite.texture.height : ""));
                if (image.fillAmount < 1f) line.Append(" fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
                if (image.color.a < 1f) line.Append(" alpha " + Mathf.Max(0f, image.color.a).ToString("0.00", CultureInfo.InvariantCulture));
                // Only nonzero material floats are listed, read through the reflected field as a
                // string-to-float dictionary.
                if (image.material != null) foreach (var f in (Dictionary<string, float>)MaterialFloats.GetValue(image.material)) if (f.Value != 0f) line.Append(" " + f.Key + " " + f.Value.ToString("0.00", CultureInfo.InvariantCulture));
                line.Append("]");
            }
            var sprite = go.GetComponent<SpriteRenderer>();
            if (sprite != null && sprite.enabled && sprite.sprite != null)
            {
                line.Append(" [sprite " + sprite.sprite.name + (sprite.color.a < 1f ? " alpha " + Mathf.Max(0f, sprite.color.a).ToString("0.00", CultureInfo.InvariantCulture) : "") + "]");
            }
            var particles = go.GetComponent<ParticleSystem>();
            if (particles != null && particles.isPlaying) line.Append(" [particles]");
            var audio = go.GetComponent<AudioSource>();
            if (audio != null && audio.isPlaying) line.Append(" [sound " + audio.clip.name + (audio.volume <= 0f ? " muted" : "") + "]");
            var fitter = go.GetComponent<AspectRatioFitter>();
            if (fitter != null) line.Append(" [aspect " + fitter.aspectRatio.ToString("0.00", CultureInfo.InvariantCulture) + "]");
            var night = go.GetComponent<GartaLin.Classes.NightEffect>();
            if (night != null) line.Append(" [night " + night.brightness.ToString("0.00", CultureInfo.InvariantCulture) + "]");
            if (go.GetComponent<GartaLin.Classes.LightBlinkEffect>() != null) line.Append(" [light blink]");
            var scroll = go.GetComponent<ScrollRect>();
            if (scroll != null) line.Append(" [scroll " + scroll.horizontalNormalizedPosition.ToString("0.00", CultureInfo.InvariantCulture) + "]");

            return line.Length > length;
        }

        /// <summary>What a shown object is doing: its animation and highlight flashes.</summary>
        static void State(GameObject go, StringBuilder line)
        {
            var animator = go.GetComponent<Animator>();
            var parameters = animator == null ? null : (Dictionary<string, object>)AnimatorParameters.GetValue(animator);
            // Keeps parameters that are true bools or nonzero floats. Floats print with up to two
            // decimals, such as "speed 1.5", and bools print by name only.
            var set = parameters == null ? new string[0] : parameters.Where(p => p.Value is true || p.Value is float f && f != 0f)
                .Select(p => p.Value is float f ? p.Key + " " + f.ToString("0.##", CultureInfo.InvariantCulture) : p.Key).ToArray();
            if (set.Length > 0) line.Append(" [anim " + string.Join(", ", set) + "]");
            var highlighter = go.GetComponent<Highlighter>();
            if (highlighter != null && highlighter.flashes > 0) line.Append(" [flashes " + highlighter.flashes + "]");
        }
    }
}
