// Stand-in for the Unity engine's smaller modules: scene management, audio mixers, analytics (logged,
// nothing is sent) and the Standard Assets blur effect.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = Engine.ActiveScene }; }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            Engine.LoadScene(sceneName, false, operation);
            return operation;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.LoadSceneNow(sceneName, mode == LoadSceneMode.Additive); }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            // Any name is stored and true is always returned, while Unity's SetFloat returns false
            // for a name that is not an exposed parameter.
            values[name] = value;
            return true;
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer = new AudioMixer();
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            var data = new List<string>();
            if (eventData != null) foreach (var pair in eventData) data.Add(" " + pair.Key + "=" + pair.Value);
            Debug.Log("Analytics: " + customEventName + string.Concat(data));
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Analytics.Experimental
{
    public static class AnalyticsEvent
    {
        static AnalyticsResult Log(string name, int levelIndex)
        {
            Debug.Log("Analytics: " + name + " " + levelIndex);
            return AnalyticsResult.Ok;
        }

        /// <summary>
        /// Here and in the four methods below, levelName and eventData are ignored, and only the
        /// event name and levelIndex are logged.
        /// </summary>
        public static AnalyticsResult LevelStart(int levelIndex, string levelName = null, IDictionary<string, object> eventData = null) { return Log("LevelStart", levelIndex); }

        public static AnalyticsResult LevelComplete(int levelIndex, string levelName = null, IDictionary<string, object> eventData = null) { return Log("LevelComplete", levelIndex); }

        public static AnalyticsResult LevelFail(int levelIndex, string levelName = null, IDictionary<string, object> eventData = null) { return Log("LevelFail", levelIndex); }

        public static AnalyticsResult LevelQuit(int levelIndex, string levelName = null, IDictionary<string, object> eventData = null) { return Log("LevelQuit", levelIndex); }

        public static AnalyticsResult LevelSkip(int levelIndex, string levelName = null, IDictionary<string, object> eventData = null) { return Log("LevelSkip", levelIndex); }
    }
}

namespace UnityStandardAssets.ImageEffects
{
    public class Blur : UnityEngine.MonoBehaviour { }
}
