// Stand-in for the Unity engine (namespace UnityEngine), not Unity itself: only the members that this project calls,
// with Unity's meaning. Player, at the end, is no Unity API: it is the host's side of the stand-in (frames, input,
// the sandbox folder), used by example/ and tests/ alone. The console stands in for the screen: objects shown,
// hidden or destroyed and texts set are printed as "[screen] ...".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // A destroyed object compares equal to null and is false as a bool.
        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null) && !obj.destroyed;
        public static bool operator ==(Object a, Object b) => !a ? !b : b && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object obj && this == obj;
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// The object goes at once; Unity destroys at the end of the frame, so code here sees it
        /// gone within the same frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go) go.Destroy();
            else if (obj is Component component) component.gameObject.components.Remove(component);
            obj.destroyed = true;
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        // GameObjects only: copies the hierarchy, points fields inside it at the copies, then runs Awake.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var copies = new Dictionary<Object, Object>();
            GameObject.building = true;
            GameObject copy = ((GameObject)(Object)original).Copy(copies);
            foreach (Component component in copies.Values.OfType<Component>()) component.Remap(copies);
            GameObject.building = false;
            copy.name = original.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            return (T)(Object)copy;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static bool building;
        internal readonly List<Component> components = new List<Component>();
        internal bool _active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            all.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => _active;
        public bool activeInHierarchy => !destroyed && _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal string path => transform.parent == null ? name : transform.parent.gameObject.path + "/" + name;

        /// <summary>
        /// Only an exact name is compared; Unity's GameObject.Find also accepts a path with '/' and
        /// searches by hierarchy.
        /// </summary>
        public static GameObject Find(string name) => all.FirstOrDefault(go => go.activeInHierarchy && go.name == name);

        public void SetActive(bool value)
        {
            if (_active == value) return;
            _active = value;
            Player.Show(this, value ? "shown" : "hidden");
            Wake();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            components.Add(component);
            Wake();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        private void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            found.AddRange(components.OfType<T>());
            foreach (Transform child in transform.children) child.gameObject.Collect(found, includeInactive);
        }

        /// <summary>Calls the method, public or not, on each component of this object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (Component component in components.ToArray()) received |= component.Call(methodName, value);
            // Unlike Unity, this stub also calls into inactive objects and disabled behaviours;
            // Unity sends no messages to inactive objects.
            if (!received) Debug.LogErrorFormat("SendMessage {0} has no receiver!", methodName);
        }

        internal static IEnumerable<T> Live<T>() => all.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();

        /// <summary>Runs Awake, once, for each component that has come into the running scene.</summary>
        internal void Wake()
        {
            if (building || !activeInHierarchy) return;
            foreach (Component component in components.Where(c => !c.awoken).ToArray())
            {
                component.awoken = true;
                component.Call("Awake");
            }
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Wake();
        }

        internal GameObject Copy(Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(name) { _active = _active };
            copies[this] = copy;
            copies[transform] = copy.transform;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localEulerAngles = transform.localEulerAngles;
            copy.transform.localScale = transform.localScale;
            foreach (Component component in components.Where(c => !(c is Transform)))
            {
                Component clone = component.Clone();
                clone.gameObject = copy;
                copy.components.Add(clone);
                copies[component] = clone;
            }
            foreach (Transform child in transform.children) child.gameObject.Copy(copies).transform.SetParent(copy.transform, false);
            return copy;
        }

        internal void Destroy()
        {
            Player.Show(this, "destroyed");
            transform.SetParent(null, false);
            DestroyTree();
        }

        private void DestroyTree()
        {
            destroyed = true;
            all.Remove(this);
            foreach (Component component in components) component.destroyed = true;
            foreach (Transform child in transform.children) child.gameObject.DestroyTree();
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        internal bool Call(string methodName, object value = null)
        {
            for (Type type = GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length <= 1);
                if (method == null) continue;
                try
                {
                    method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
                }
                catch (TargetInvocationException e)
                {
                    // The error is logged and the call still counts as received, so SendMessage
                    // reports no missing receiver.
                    Debug.LogError(e.InnerException);
                }
                return true;
            }
            return false;
        }

        internal Component Clone()
        {
            var clone = (Component)MemberwiseClone();
            clone.awoken = clone.started = false;
            clone.OnCloned();
            return clone;
        }

        internal virtual void OnCloned()
        {
        }

        internal void Remap(Dictionary<Object, Object> copies)
        {
            for (Type type = GetType(); type != typeof(Component); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.GetValue(this) is Object value && copies.TryGetValue(value, out Object copy)) field.SetValue(this, copy);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled => !destroyed && enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine to its first yield at once, the rest in the frames' coroutine step.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { routine = routine, owner = this };
            coroutine.Step();
            if (!coroutine.done) Player.coroutines.Add(coroutine);
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in Player.coroutines) coroutine.done |= ReferenceEquals(coroutine.owner, this);
        }
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        internal int frame;
        internal double time;

        internal void Step()
        {
            try
            {
                done = !owner || !owner.gameObject.activeInHierarchy || !routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                done = true;
            }
            frame = Player.frameCount + 1;
            time = !done && routine.Current is WaitForSeconds wait ? Player.time + wait.seconds : 0;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;
        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale = Vector3.one;

        // Rotation and scale are kept but not applied: the position adds up the local positions.
        public Vector3 position => _parent == null ? localPosition : _parent.position + localPosition;
        public Transform parent { get => _parent; set => SetParent(value); }
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            // Only the position is kept; rotation and scale are not converted as they are in
            // Unity.
            if (worldPositionStays) localPosition = position - (parent == null ? Vector3.zero : parent.position);
            _parent?.children.Remove(this);
            _parent = parent;
            parent?.children.Add(this);
            gameObject.Wake();
        }

        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string part in path.Split('/'))
            {
                found = found.children.FirstOrDefault(child => child.name == part);
                if (found == null) return null;
            }
            return found;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public float this[int index] => index == 0 ? x : index == 1 ? y : z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
    }

    public static class Time
    {
        public static float deltaTime => Player.deltaTime;
    }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; }
    }

    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
    }

    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
    }

    public sealed class AnimationClip : Object
    {
        private readonly List<AnimationEvent> _events = new List<AnimationEvent>();

        [JsonProperty]
        public float length { get; private set; }
        public WrapMode wrapMode;
        public AnimationEvent[] events => _events.ToArray();

        public void AddEvent(AnimationEvent evt) => _events.Add(evt);
    }

    public sealed class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        private Dictionary<string, AnimationClip> _clips = new Dictionary<string, AnimationClip>();
        private AnimationClip _playing;
        private float _time;
        private bool _fresh;
        private int _playId;

        public bool isPlaying => _playing != null;
        public bool IsPlaying(string name) => _playing != null && _playing.name == name;

        public void AddClip(AnimationClip clip, string newName) => _clips[newName] = clip;
        public bool Play() => Begin(clip);
        public bool Play(string animation) => _clips.TryGetValue(animation, out AnimationClip found) && Begin(found);

        public void Stop()
        {
            _playing = null;
            _playId++;
        }

        private void Awake()
        {
            if (playAutomatically) Play();
        }

        private bool Begin(AnimationClip clip)
        {
            Stop();
            _playing = clip;
            _time = 0;
            _fresh = true;
            return clip != null;
        }

        internal override void OnCloned() => _clips = new Dictionary<string, AnimationClip>(_clips);

        /// <summary>Advances the clip and sends the events whose time it passes; a clip that doesn't loop stops at its end.</summary>
        internal void Tick(float deltaTime)
        {
            AnimationClip playing = _playing;
            float to = _time + deltaTime;
            if (!Fire(playing, _fresh ? -1 : _time, Math.Min(to, playing.length))) return;
            _fresh = false;
            if (to >= playing.length)
            {
                if (playing.wrapMode != WrapMode.Loop || playing.length <= 0)
                {
                    Stop();
                    return;
                }
                to -= playing.length;
                if (!Fire(playing, -1, to)) return;
            }
            _time = to;
        }

        // False when a handler played or stopped a clip here.
        private bool Fire(AnimationClip playing, float after, float upTo)
        {
            int playId = _playId;
            foreach (AnimationEvent evt in playing.events.Where(e => e.time > after && e.time <= upTo))
            {
                gameObject.SendMessage(evt.functionName, evt.stringParameter);
                if (playId != _playId) return false;
            }
            return true;
        }
    }

    public sealed class AudioClip : Object
    {
        private float[] _data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, _data = new float[lengthSamples * channels] };

        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, _data, offsetSamples * channels, Math.Min(data.Length, _data.Length - offsetSamples * channels));
            return true;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// The first enabled live camera is used; Unity's Camera.main looks for the camera tagged
        /// MainCamera instead.
        /// </summary>
        public static Camera main => GameObject.Live<Camera>().FirstOrDefault(camera => camera.enabled);

        /// <summary>Orthographic, one world unit a pixel, from the camera's position along +z.</summary>
        public Ray ScreenPointToRay(Vector3 pos) => new Ray(transform.position + new Vector3(pos.x, pos.y, 0), new Vector3(0, 0, 1));
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }

        public Vector3 origin { get; }
        public Vector3 direction { get; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public class Collider : Behaviour
    {
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public static class Physics
    {
        /// <summary>The nearest live box that the ray crosses.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            // Only box colliders are tested, with no distance limit and with no rotation or scale
            // applied.
            foreach (BoxCollider box in GameObject.Live<BoxCollider>().Where(b => b.enabled))
            {
                Vector3 min = box.transform.position + box.center - box.size * 0.5f, max = min + box.size;
                // Because enter starts at 0, a ray whose origin lies inside a box hits it at
                // distance 0; Unity's Raycast does not detect a collider that contains the ray's
                // origin.
                float enter = 0, exit = float.MaxValue;
                for (int axis = 0; axis < 3; axis++)
                {
                    float origin = ray.origin[axis], direction = ray.direction[axis];
                    if (direction == 0)
                    {
                        if (origin < min[axis] || origin > max[axis]) exit = -1;
                        continue;
                    }
                    float near = (min[axis] - origin) / direction, far = (max[axis] - origin) / direction;
                    enter = Math.Max(enter, Math.Min(near, far));
                    exit = Math.Min(exit, Math.Max(near, far));
                }
                if (enter <= exit && (hitInfo.collider == null || enter < hitInfo.distance)) hitInfo = new RaycastHit { collider = box, distance = enter };
            }
            return hitInfo.collider != null;
        }
    }

    public enum KeyCode
    {
        None = 0,
        F = 102,
        X = 120,
    }

    public static class Input
    {
        internal static bool pressed, released;
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Only the left button exists here, and the mouse position changes only through
        /// Player.Press and Player.Release.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && pressed;
        public static bool GetMouseButtonUp(int button) => button == 0 && released;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
    }

    /// <summary>
    /// A stand-in bundle file is JSON: { "asset": { "components": { "full type name": { public fields } },
    /// "children": { "child name": { ...the same... } } } }. Its assets are kept under an inactive object, out of
    /// the running scene, until Instantiate makes a live copy.
    /// </summary>
    public sealed class AssetBundle : Object
    {
        private static GameObject _holder;
        private JObject _assets;
        private readonly Dictionary<string, GameObject> _loaded = new Dictionary<string, GameObject>();

        public static AssetBundle LoadFromFile(string path) =>
            File.Exists(path) ? new AssetBundle { name = path, _assets = JObject.Parse(File.ReadAllText(path)) } : null;

        public T LoadAsset<T>(string name) where T : Object
        {
            if (!_loaded.ContainsKey(name) && _assets[name] is JObject asset)
            {
                if (!_holder) _holder = new GameObject("AssetBundles") { _active = false };
                _loaded[name] = Build(name, asset, _holder.transform);
            }
            return _loaded.TryGetValue(name, out GameObject loaded) ? loaded as T : null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (GameObject asset in _loaded.Values) Destroy(asset);
            _loaded.Clear();
        }

        private static GameObject Build(string name, JObject asset, Transform parent)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            foreach (JProperty child in (asset["children"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                Build(child.Name, (JObject)child.Value, go.transform);
            foreach (JProperty fields in (asset["components"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
            {
                Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fields.Name)).First(t => t != null);
                JsonConvert.PopulateObject(fields.Value.ToString(), go.GetComponent(type) ?? go.AddComponent(type));
            }
            return go;
        }
    }

    /// <summary>
    /// Not Unity's API: the host's side of the stand-in, the part of the Unity player that runs the scenes. One Frame
    /// runs Start once for each new behaviour, then Update, then the coroutines that are due, then the playing
    /// animations; the input set before it holds for that frame only.
    /// </summary>
    public static class Player
    {
        /// <summary>
        /// Every frame lasts exactly 1/30 s, so Time.deltaTime never varies, unlike Unity, where it
        /// follows real time.
        /// </summary>
        public const float deltaTime = 1f / 30;
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int frameCount;
        internal static double time;
        private static bool _quiet;

        /// <summary>Clears the scene, the clock and the shell's record, and opens the sandbox folder as
        /// persistentDataPath and working folder.</summary>
        public static void Open(string sandbox)
        {
            _quiet = true;
            foreach (GameObject go in GameObject.all.ToArray()) Object.Destroy(go);
            _quiet = false;
            coroutines.Clear();
            frameCount = 0;
            time = 0;
            ClearInput();
            HomeNative.received.Clear();
            Application.persistentDataPath = Path.GetFullPath(sandbox);
            Directory.SetCurrentDirectory(Application.persistentDataPath);
        }

        public static void Frame()
        {
            frameCount++;
            time = frameCount * (double)deltaTime;
            foreach (MonoBehaviour behaviour in GameObject.Live<MonoBehaviour>())
            {
                if (behaviour.started || !behaviour.isActiveAndEnabled) continue;
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (MonoBehaviour behaviour in GameObject.Live<MonoBehaviour>())
                if (behaviour.started && behaviour.isActiveAndEnabled) behaviour.Call("Update");
            foreach (Coroutine coroutine in coroutines.ToArray())
                if (!coroutine.done && coroutine.frame <= frameCount && coroutine.time <= time + 1e-6) coroutine.Step();
            coroutines.RemoveAll(coroutine => coroutine.done);
            foreach (Animation animation in GameObject.Live<Animation>())
                if (animation.isActiveAndEnabled && animation.isPlaying) animation.Tick(deltaTime);
            ClearInput();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        public static void Press(float x, float y)
        {
            Input.pressed = true;
            Input.mousePosition = new Vector3(x, y, 0);
        }

        public static void Release(float x, float y)
        {
            Input.released = true;
            Input.mousePosition = new Vector3(x, y, 0);
        }

        public static void KeyDown(KeyCode key) => Input.keys.Add(key);

        internal static void Show(GameObject go, string what)
        {
            if (!_quiet) Console.WriteLine("[screen] {0} {1}", go.path, what);
        }

        private static void ClearInput()
        {
            Input.pressed = Input.released = false;
            Input.keys.Clear();
        }
    }
}
