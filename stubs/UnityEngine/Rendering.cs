// Stand-in for the Unity engine: art, renderers, camera, animator, particles, 2D colliders with a hit
// test, and sound. Nothing is drawn or played; the state is kept so that the game and `look` can read it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;

namespace UnityEngine
{
    public class Shader : Object { }

    public class Material : Object
    {
        [NonSerialized] Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) { floats[name] = value; }

        public float GetFloat(string name) { return floats.TryGetValue(name, out var v) ? v : 0f; }

        internal override Object CloneObject()
        {
            var copy = (Material)base.CloneObject();
            copy.floats = new Dictionary<string, float>(floats);
            return copy;
        }
    }

    public enum TextureWrapMode { Repeat, Clamp }

    public enum TextureFormat { RGBA32 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    /// <summary>A blank texture: pixels are not kept, a loaded PNG gives only its size.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        public void ReadPixels(Rect source, int destX, int destY) { }

        public bool LoadImage(byte[] data)
        {
            // Only the PNG signature and the width and height in its header are read, so other
            // data, such as JPEG, which Unity's LoadImage also accepts, gives false here.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }

        /// <summary>A blank PNG of the texture's size.</summary>
        public byte[] EncodeToPNG()
        {
            var header = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52 };
            var size = BitConverter.GetBytes(width).Reverse().Concat(BitConverter.GetBytes(height).Reverse());
            return header.Concat(size).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray();
        }

        public Color GetPixel(int x, int y) { return Color.black; }
    }

    public enum SpriteMeshType { FullRect }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // rect is not kept, while a Unity sprite covers only that part of the texture.
            return new Sprite { texture = texture, pivot = pivot, name = texture != null ? texture.name : "" };
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            // pixelsPerUnit, extrude, meshType and border are ignored.
            return Create(texture, rect, pivot);
        }
    }

    public static class SortingLayer
    {
        static readonly List<string> layers = new List<string> { "Default" };

        public static int NameToID(string name)
        {
            // An unknown name is added as a new layer with the next index, while Unity's sorting
            // layers come from the project settings and are not created by this call.
            if (!layers.Contains(name)) layers.Add(name);
            return layers.IndexOf(name);
        }

        internal static string IDToName(int id) { return id >= 0 && id < layers.Count ? layers[id] : "Default"; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get { return SortingLayer.IDToName(sortingLayerID); } set { sortingLayerID = SortingLayer.NameToID(value); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class ParticleSystemRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public struct EmissionModule
        {
            internal ParticleSystem system;

            public bool enabled { get { return system.emitting; } set { system.emitting = value; } }
        }

        internal bool emitting = true;
        [NonSerialized] bool playing;
        [NonSerialized] float started;
        public float duration = 1f;
        public bool loop;

        /// <summary>Playing for its duration of game time, or until stopped when it loops.</summary>
        public bool isPlaying { get { return playing && (loop || Time.time - started < duration); } }

        public EmissionModule emission { get { return new EmissionModule { system = this }; } }

        /// <summary>
        /// Children are left out here, while Unity's Play() with no argument plays them too.
        /// </summary>
        public void Play() { Play(false); }

        public void Play(bool withChildren)
        {
            foreach (var p in Family(withChildren))
            {
                p.playing = true;
                p.started = Time.time;
            }
        }

        public void Stop(bool withChildren) { foreach (var p in Family(withChildren)) p.playing = false; }

        /// <summary>
        /// Clear and Simulate do nothing in this stub, while Unity's remove the live particles and
        /// advance the system by t seconds.
        /// </summary>
        public void Clear(bool withChildren) { }

        public void Simulate(float t, bool withChildren, bool restart) { }

        IEnumerable<ParticleSystem> Family(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor { get; set; }

        public static Camera main
        {
            get { return Engine.FindAll<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera") && c.enabled); }
        }

        /// <summary>
        /// Points pass through unchanged in both directions, while Unity converts them through the
        /// camera's position and projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }

        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }

        public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z); }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public float normalizedTime { get; internal set; }

        /// <summary>
        /// A tag matches when it appears anywhere in the state's name, with case ignored, while
        /// Unity compares the tag set on the state and not its name.
        /// </summary>
        public bool IsTag(string tag) { return state != null && state.IndexOf(tag, StringComparison.OrdinalIgnoreCase) >= 0; }
    }

    /// <summary>A clip's event, as Unity's: at a time (seconds) into the clip, the named method is called with the string.</summary>
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
    }

    /// <summary>A clip: only its events.</summary>
    public class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

        public void AddEvent(AnimationEvent evt) { events.Add(evt); }
    }

    /// <summary>
    /// Keeps the parameters and the current state; a state lasts one second of game time and starts again when
    /// the animator's object is activated. The events of a state's clip are sent to the object's components.
    /// </summary>
    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] float stateStart;
        [NonSerialized] float clipTime;
        /// <summary>The states' clips by state name ("" the state it starts in).</summary>
        public readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        public float speed = 1f;
        public string state = "";
        public float[] layerWeights = { 1f };

        public int layerCount { get { return layerWeights.Length; } }

        public static int StringToHash(string name) { return name.GetHashCode(); }

        /// <summary>
        /// A trigger stays true until SetBool sets the same name to false, while Unity clears a
        /// trigger once a transition uses it.
        /// </summary>
        public void SetTrigger(string name) { parameters[name] = true; }

        public bool GetTrigger(string name) { return parameters.TryGetValue(name, out var v) && v is bool b && b; }

        public void SetBool(string name, bool value) { parameters[name] = value; }

        public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && v is bool b && b; }

        public void SetFloat(string name, float value) { parameters[name] = value; }

        public float GetFloat(string name) { return parameters.TryGetValue(name, out var v) && v is float f ? f : 0f; }

        public void Play(string stateName) { Enter(stateName); }

        /// <summary>
        /// The hash becomes a state name made of its digits, so Play(StringToHash("Run")) does not
        /// enter "Run", unlike Unity, which looks the state up by its hash.
        /// </summary>
        public void Play(int stateNameHash) { Enter(stateNameHash.ToString()); }

        public float GetLayerWeight(int layerIndex) { return layerWeights[layerIndex]; }

        public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }

        /// <summary>
        /// Every layer and ID gives true, while Unity checks that the state exists.
        /// </summary>
        public bool HasState(int layerIndex, int stateID) { return true; }

        /// <summary>
        /// The state is entered at once with no blend, and the durations and layer are ignored,
        /// while Unity fades between the states.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) { Enter(stateName); }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) { Enter(stateName); }

        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) { Enter(stateName); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { state = state, normalizedTime = (Time.time - stateStart) * speed };
        }

        internal void Enter(string stateName)
        {
            state = stateName;
            stateStart = Time.time;
            clipTime = 0;
        }

        /// <summary>One frame of the state's clip: the events that it passes are called.</summary>
        internal void Tick()
        {
            float last = clipTime;
            clipTime += Time.deltaTime * speed;
            if (!clips.TryGetValue(state, out var clip)) return;
            foreach (var e in clip.events)
            {
                if (e.time >= last && e.time < clipTime) gameObject.SendMessage(e.functionName, e.stringParameter, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;

        public virtual Bounds bounds { get { return new Bounds { center = transform.position + (Vector3)Scaled(offset) }; } }

        protected Vector2 Scaled(Vector2 v)
        {
            var s = transform.lossyScale;
            return new Vector2(v.x * Math.Abs(s.x), v.y * Math.Abs(s.y));
        }

        internal virtual bool OverlapPoint(Vector2 point) { return bounds.Contains(point); }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        public override Bounds bounds { get { return new Bounds { center = base.bounds.center, extents = (Vector3)Scaled(size * 0.5f) }; } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get { var r = Scaled(new Vector2(radius, radius)); return new Bounds { center = base.bounds.center, extents = new Vector3(r.x, r.y, 0) }; }
        }

        internal override bool OverlapPoint(Vector2 point) { var e = bounds.extents; return Vector2.Distance(point, bounds.center) <= Math.Max(e.x, e.y); }
    }

    public struct RaycastHit2D
    {
        public Transform transform { get; internal set; }
    }

    public static class Physics2D
    {
        /// <summary>The collider under a point (the ray of a 2D pointer): the front one, of least z.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            // direction and distance are ignored and only colliders that contain the origin count,
            // while Unity's ray also hits colliders further along direction within distance.
            var hit = Engine.FindAll<Collider2D>().Where(c => c.enabled && c.OverlapPoint(origin))
                .OrderBy(c => c.transform.position.z).FirstOrDefault();
            return new RaycastHit2D { transform = hit != null ? hit.transform : null };
        }
    }

    public class GUILayoutOption { }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { }

        public static void BeginArea(Rect screenRect) { }

        public static void EndArea() { }
    }

    /// <summary>
    /// A bundle in a plain text form: an asset a section "[name]", each line "field = art, art" sets a field
    /// of sprites, blank ones named after their paths.
    /// </summary>
    public class AssetBundle : Object
    {
        readonly Dictionary<string, Dictionary<string, string>> assets = new Dictionary<string, Dictionary<string, string>>();

        public static AssetBundle LoadFromFile(string path)
        {
            var bundle = new AssetBundle { name = Path.GetFileName(path) };
            Dictionary<string, string> fields = null;
            foreach (var line in File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0 && l[0] != ';'))
            {
                if (line[0] == '[') bundle.assets[line.Trim('[', ']')] = fields = new Dictionary<string, string>();
                else if (fields != null && line.Contains('=')) fields[line.Split('=')[0].Trim()] = line.Split('=')[1].Trim();
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            if (!assets.TryGetValue(name, out var fields)) return null;
            var asset = (T)Activator.CreateInstance(typeof(T));
            asset.name = name;
            foreach (var field in fields)
            {
                var sprites = field.Value.Split(',').Select(p => Sprite.Create(new Texture2D(4, 4) { name = p.Trim() }, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f)));
                typeof(T).GetField(field.Key).SetValue(asset, sprites.ToArray());
            }
            return asset;
        }
    }

    public class AudioClip : Object
    {
        public float length = 1f;
    }

    /// <summary>Plays nothing: it is playing for the clip's length of game time, or until stopped when it loops.</summary>
    public class AudioSource : Behaviour
    {
        [NonSerialized] bool playing;
        [NonSerialized] float started;
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public Audio.AudioMixerGroup outputAudioMixerGroup;

        public bool isPlaying { get { return playing && clip != null && (loop || time < clip.length); } }

        public float time
        {
            get { return playing ? Time.realtimeSinceStartup - started : 0f; }
            set { started = Time.realtimeSinceStartup - value; }
        }

        public void Play()
        {
            playing = clip != null;
            started = Time.realtimeSinceStartup;
        }

        public void Stop() { playing = false; }
    }

    /// <summary>
    /// Fetches for real over http(s) and file: URLs, in the background. A host named in the environment
    /// variable WWW_HOSTS ("host=address[:port]", several split by ';') is reached at that address instead.
    /// </summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { ConnectCallback = Connect }) { Timeout = TimeSpan.FromSeconds(10) };
        readonly System.Threading.Tasks.Task<byte[]> fetch;

        static async System.Threading.Tasks.ValueTask<Stream> Connect(SocketsHttpConnectionContext context, System.Threading.CancellationToken token)
        {
            string host = context.DnsEndPoint.Host;
            int port = context.DnsEndPoint.Port;
            foreach (var entry in (Environment.GetEnvironmentVariable("WWW_HOSTS") ?? "").Split(';'))
            {
                var pair = entry.Split('=');
                if (pair.Length != 2 || pair[0].Trim() != context.DnsEndPoint.Host) continue;
                var to = pair[1].Trim().Split(':');
                host = to[0];
                if (to.Length > 1) port = int.Parse(to[1]);
            }
            var socket = new System.Net.Sockets.Socket(System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp) { NoDelay = true };
            try
            {
                await socket.ConnectAsync(host, port, token);
                return new System.Net.Sockets.NetworkStream(socket, true);
            }
            catch
            {
                socket.Dispose();
                throw;
            }
        }

        public WWW(string url)
        {
            var uri = new Uri(url);
            fetch = uri.IsFile ? System.Threading.Tasks.Task.Run(() => File.ReadAllBytes(uri.LocalPath)) : client.GetByteArrayAsync(uri);
        }

        public bool isDone { get { return fetch.IsCompleted; } }

        public string error { get { return fetch.IsFaulted ? fetch.Exception.GetBaseException().Message : null; } }

        public byte[] bytes { get { return fetch.IsCompletedSuccessfully ? fetch.Result : new byte[0]; } }

        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture
        {
            get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; }
        }

        public void Dispose() { }
    }

    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
