// Stand-in for the Unity engine: GameObject and Component, with the component lookups, activation
// and SendMessage as Unity does them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfField = true;
        [NonSerialized] internal bool dontDestroyOnLoad;
        [NonSerialized] internal bool isAsset;
        [NonSerialized] internal string scene;
        Transform _transform;

        /// <summary>
        /// tag is a plain field that accepts any string, unlike Unity, which throws when a tag not
        /// defined in the project is set.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Engine.Register(this);
        }

        public GameObject() : this("New Game Object") { }

        public Transform transform { get { return _transform; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return activeSelfField; } }

        public bool activeInHierarchy
        {
            get { return activeSelfField && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfField) return;
            bool wasActive = activeInHierarchy;
            activeSelfField = value;
            if (isAsset) return;
            if (!wasActive && activeInHierarchy) Engine.Activate(this);
            else if (wasActive && !activeInHierarchy) Engine.Deactivate(this);
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        internal void Attach(Component component)
        {
            component.owner = this;
            if (component is Transform t) _transform = t;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            if (component is Transform replacement)
            {
                _transform.ReplaceWith(replacement);
                components.Remove(_transform);
                Attach(component);
                return component;
            }
            Attach(component);
            if (!isAsset && activeInHierarchy && !Engine.building) Engine.Awaken(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var component in components)
            {
                if (component is T found) return found;
            }
            return default(T);
        }

        internal T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        internal IEnumerable<T> GetComponentsInParents<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                foreach (var c in t.gameObject.components.OfType<T>()) yield return c;
            }
        }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }

        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            result.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform) Collect(child.gameObject, includeInactive, result);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                var method = Engine.FindMethod(behaviour.GetType(), methodName, true);
                if (method == null) continue;
                received = true;
                var parameters = method.GetParameters();
                var args = parameters.Length == 0 ? null : new[] { value ?? (parameters[0].ParameterType.IsValueType ? Activator.CreateInstance(parameters[0].ParameterType) : null) };
                Engine.Call(behaviour, method, args);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public static GameObject Find(string name)
        {
            var path = name.TrimStart('/').Split('/');
            foreach (var go in Engine.Live.ToList())
            {
                if (go.name != path[0] || !go.activeInHierarchy) continue;
                var found = FindActive(go.transform, path, 1);
                if (found != null) return found.gameObject;
            }
            return null;
        }

        /// <summary>The first active object down the path of names from this one.</summary>
        static Transform FindActive(Transform from, string[] path, int index)
        {
            if (index == path.Length) return from.gameObject.activeInHierarchy ? from : null;
            foreach (Transform child in from)
            {
                if (child.name != path[index]) continue;
                var found = FindActive(child, path, index + 1);
                if (found != null) return found;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that no object uses gives an empty array here, unlike Unity, which throws for
            // a tag that is not defined.
            return Engine.objects.Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;

        public GameObject gameObject { get { return owner; } }

        public Transform transform { get { return owner.transform; } }

        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public override string name { get { return owner.name; } set { owner.name = value; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }

        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>() { return owner.GetComponentsInParents<T>().FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }

        public bool CompareTag(string tag) { return owner.CompareTag(tag); }

        public void SendMessage(string methodName) { owner.SendMessage(methodName); }

        public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }

        public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour behaviour && owner != null && !owner.isAsset && owner.activeInHierarchy && behaviour.awoken)
                {
                    Engine.Invoke(behaviour, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && owner.activeInHierarchy; } }
    }
}
