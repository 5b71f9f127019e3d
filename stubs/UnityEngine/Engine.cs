// Stand-in for the Unity engine: the player loop. It keeps the objects of the loaded scenes, calls the
// callbacks that Unity calls by name (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy),
// plays the animators' clips, runs coroutines, destroys at the end of a frame and loads scenes through the
// builders that the host program registers for each scene name. Time runs on a fixed step of game time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Seconds of game time in one frame.</summary>
        public const float Step = 1f / 30f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<(string name, bool additive, AsyncOperation operation)> loads = new List<(string, bool, AsyncOperation)>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        internal static bool building;
        static string loadingScene;

        /// <summary>The name of the last scene loaded alone.</summary>
        public static string ActiveScene { get; private set; } = "";

        /// <summary>Exceptions that the callbacks threw, as Unity logs them and goes on.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>Makes a scene of this name loadable: the builder creates what the scene holds.</summary>
        public static void RegisterScene(string name, Action builder) { builders[name] = builder; }

        /// <summary>Takes a built object out of the scene: a prefab that only Instantiate copies.</summary>
        public static T Prefab<T>(T original) where T : Object
        {
            var go = original as GameObject ?? (original as Component).gameObject;
            go.transform.SetParentRaw(null);
            foreach (var t in go.GetComponentsInChildren<Transform>(true)) t.gameObject.isAsset = true;
            return original;
        }

        /// <summary>Clears every object, scene and timer: a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList()) DestroyNow(go);
            objects.Clear();
            toDestroy.Clear();
            loads.Clear();
            Errors.Clear();
            ActiveScene = "";
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Application.isEditor = false;
            // Random is seeded with 1 on every reset, so runs repeat the same numbers; Unity seeds
            // it randomly when the application starts.
            Random.InitState(1);
            Application.quitRequested = false;
        }

        internal static void Register(GameObject go)
        {
            go.scene = loadingScene ?? ActiveScene;
            objects.Add(go);
        }

        internal static IEnumerable<GameObject> Live { get { return objects.Where(go => !go.isAsset && !go.destroyed); } }

        internal static IEnumerable<T> FindAll<T>() where T : Object
        {
            foreach (var go in Live.ToList())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T self) yield return self;
                foreach (var component in go.components.OfType<T>()) yield return component;
            }
        }

        internal static void LoadScene(string name, bool additive, AsyncOperation operation)
        {
            loads.Add((name, additive, operation));
        }

        /// <summary>Loads a scene now: everything not kept with DontDestroyOnLoad goes, the builder runs, and the new objects wake.</summary>
        public static void LoadSceneNow(string name, bool additive = false)
        {
            if (!builders.TryGetValue(name, out var builder))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (!additive)
            {
                foreach (var go in Live.Where(o => o.transform.parent == null && !o.dontDestroyOnLoad).ToList()) DestroyNow(go);
                ActiveScene = name;
            }
            int first = objects.Count;
            building = true;
            loadingScene = name;
            try
            {
                builder();
            }
            finally
            {
                building = false;
                loadingScene = null;
            }
            foreach (var go in objects.Skip(first).Where(o => !o.isAsset && o.transform.parent == null).ToList())
            {
                if (go.activeInHierarchy) Activate(go);
            }
        }

        internal static void Activate(GameObject root)
        {
            foreach (var behaviour in root.GetComponentsInChildren<MonoBehaviour>(false)) Awaken(behaviour);
            foreach (var animator in root.GetComponentsInChildren<Animator>(false)) animator.Enter(animator.state);
        }

        internal static void Awaken(Component component)
        {
            if (!(component is MonoBehaviour behaviour) || component.gameObject.isAsset) return;
            if (!behaviour.gameObject.activeInHierarchy || behaviour.destroyed) return;
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Invoke(behaviour, "Awake");
            }
            if (behaviour.enabled && behaviour.gameObject.activeInHierarchy) Invoke(behaviour, "OnEnable");
        }

        internal static void Deactivate(GameObject root)
        {
            foreach (var behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (behaviour.gameObject.activeInHierarchy) continue;
                behaviour.StopAllCoroutines();
                if (behaviour.awoken && behaviour.enabled) Invoke(behaviour, "OnDisable");
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj) toDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is Transform transform) obj = transform.gameObject;
            if (obj is Component component)
            {
                if (component is MonoBehaviour behaviour)
                {
                    behaviour.StopAllCoroutines();
                    if (behaviour.awoken && behaviour.enabled && behaviour.gameObject.activeInHierarchy) Invoke(behaviour, "OnDisable");
                    if (behaviour.awoken) Invoke(behaviour, "OnDestroy");
                }
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                return;
            }
            if (!(obj is GameObject go))
            {
                obj.destroyed = true;
                return;
            }
            foreach (Transform child in go.transform) DestroyNow(child.gameObject);
            foreach (var c in go.components.Where(c => !(c is Transform)).ToList()) DestroyNow(c);
            go.destroyed = true;
            go.transform.destroyed = true;
            go.transform.SetParentRaw(null);
            objects.Remove(go);
        }

        /// <summary>One frame: Start, Update, coroutines, LateUpdate, end of frame, destruction and scene loads.</summary>
        public static void Frame()
        {
            // Every frame advances time by the fixed Step, unlike Unity, where a frame's length
            // follows real elapsed time.
            Time.Advance(Step);
            var behaviours = Behaviours();
            foreach (var b in behaviours)
            {
                if (b.started || !Running(b)) continue;
                b.started = true;
                var result = Invoke(b, "Start");
                if (result is IEnumerator routine && Running(b)) b.StartCoroutine(routine);
            }
            foreach (var b in behaviours) if (b.started && Running(b)) Invoke(b, "Update");
            foreach (var animator in FindAll<Animator>().ToList()) if (animator.enabled) animator.Tick();
            foreach (var b in behaviours) foreach (var c in b.coroutines.ToList()) c.Step(false);
            foreach (var b in behaviours) if (b.started && Running(b)) Invoke(b, "LateUpdate");
            foreach (var b in behaviours) foreach (var c in b.coroutines.ToList()) c.Step(true);
            while (toDestroy.Count > 0)
            {
                var list = toDestroy.ToList();
                toDestroy.Clear();
                foreach (var obj in list) DestroyNow(obj);
            }
            Input.EndFrame();
            while (loads.Count > 0)
            {
                var (name, additive, operation) = loads[0];
                if (operation != null && operation.framesLeft-- > 0) break;
                loads.RemoveAt(0);
                LoadSceneNow(name, additive);
                if (operation != null) operation.isDone = true;
            }
        }

        /// <summary>Runs frames for this much game time.</summary>
        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - Step / 2; t += Step) Frame();
        }

        static List<MonoBehaviour> Behaviours()
        {
            return Live.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
        }

        static bool Running(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        internal static MethodInfo FindMethod(Type type, string name, bool withArgument)
        {
            var key = (type, name, withArgument);
            if (methods.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsGenericMethod && (m.GetParameters().Length == 0 || withArgument && m.GetParameters().Length == 1))
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            }
            methods[key] = found;
            return found;
        }

        internal static object Invoke(MonoBehaviour behaviour, string name)
        {
            var method = FindMethod(behaviour.GetType(), name, false);
            return method == null ? null : Call(behaviour, method, null);
        }

        internal static object Call(object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }
    }
}
