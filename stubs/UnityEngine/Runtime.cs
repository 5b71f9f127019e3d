// Stand-in for the Unity engine: the static services of the runtime (Time on fixed steps, Input set by
// the host program, Screen, Application, Debug to standard output, PlayerPrefs kept in a file,
// Resources giving blank art or the host's prefabs, Random).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get; private set; }
        internal static float time { get; private set; }
        internal static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            time += deltaTime;
            realtimeSinceStartup += step;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = realtimeSinceStartup = time = 0;
            timeScale = 1f;
        }
    }

    public enum KeyCode { None, Return, Escape, Alpha1, Alpha2, Alpha3, A, RightArrow, LeftArrow }

    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly bool[] buttonsDown = new bool[3];
        static readonly bool[] buttonsHeld = new bool[3];

        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        public static bool GetMouseButtonDown(int button) { return buttonsDown[button]; }

        public static bool GetMouseButton(int button) { return buttonsHeld[button]; }

        /// <summary>The key is down in the next frame.</summary>
        public static void PressKey(KeyCode key) { keysDown.Add(key); }

        /// <summary>The button goes down in the next frame and is held until released.</summary>
        public static void PressButton(int button) { buttonsDown[button] = buttonsHeld[button] = true; }

        public static void ReleaseButton(int button) { buttonsHeld[button] = false; }

        internal static void EndFrame()
        {
            keysDown.Clear();
            Array.Clear(buttonsDown, 0, buttonsDown.Length);
        }

        internal static void Reset()
        {
            EndFrame();
            Array.Clear(buttonsHeld, 0, buttonsHeld.Length);
            mousePosition = Vector3.zero;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 800;
        public static bool fullScreen { get; set; } = true;
        /// <summary>
        /// Fixed at 1920 by 1080 here, while Unity reports the display's actual resolution.
        /// </summary>
        public static Resolution currentResolution { get { return new Resolution { width = 1920, height = 1080 }; } }
        /// <summary>
        /// Always these two entries here; Unity lists the modes the monitor supports.
        /// </summary>
        public static Resolution[] resolutions { get { return new[] { new Resolution { width = 1280, height = 800 }, currentResolution }; } }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public class Display
    {
        public static Display[] displays = { new Display() };
        public int systemWidth { get { return Screen.currentResolution.width; } }
        public int systemHeight { get { return Screen.currentResolution.height; } }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        /// <summary>
        /// Empty here, so the cursor never changes; Unity swaps the cursor image.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public static class Application
    {
        /// <summary>
        /// Always true here; in Unity it is false while the editor is not in play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }

        /// <summary>True when the game runs in the editor: the host program's setting.</summary>
        public static bool isEditor { get; set; }

        public static int targetFrameRate { get; set; }

        public static string loadedLevelName { get { return Engine.ActiveScene; } }

        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        /// <summary>Set when the game asked to quit; the host program stops.</summary>
        public static bool quitRequested { get; internal set; }

        public static void LoadLevel(string name) { Engine.LoadScene(name, false, null); }

        /// <summary>
        /// Only logs and sets quitRequested here; Unity closes the player, though it ignores the
        /// call in the editor.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            quitRequested = true;
        }

        /// <summary>
        /// Only logs here; Unity opens the address in the system's browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogError(object message) { Console.WriteLine("Error: " + message); }

        internal static void LogException(Exception exception)
        {
            Engine.Errors.Add(exception);
            Console.WriteLine("Exception: " + exception);
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity3d", "playerprefs.txt"); }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? File.ReadAllLines(FilePath).Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1])
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        /// <summary>
        /// Writes the whole file on every call; Unity keeps changes in memory and writes them on
        /// PlayerPrefs.Save or on quit.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString();
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out var text) && int.TryParse(text, out var value) ? value : defaultValue;
        }

        internal static void Reset() { values = null; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Puts an asset (a prefab of the host program) under a Resources path.</summary>
        public static void Add(string path, Object asset) { assets[path] = asset; }

        /// <summary>
        /// A path with no asset gives a blank 4 by 4 texture named after the path; Unity returns
        /// null.
        /// </summary>
        public static Object Load(string path)
        {
            return assets.TryGetValue(path, out var asset) ? asset : new Texture2D(4, 4) { name = path };
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random(1);

        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }

        public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }

        /// <summary>Restarts the sequence, so that a run can be repeated.</summary>
        public static void InitState(int seed) { random = new System.Random(seed); }
    }
}
