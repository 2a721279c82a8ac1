// Stand-in for the Unity engine (namespace UnityEngine): only the members the game's scripts call,
// doing their work in a small console runtime. Frames are driven by the host through Engine.Frame.
// Simplifications: transforms compose by translation only (no parent rotation or scale), physics is
// gravity plus overlapping boxes, and rendering is reduced to what GUI.DrawTexture records.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The engine's loop, scene list and log, driven by the host.</summary>
    public static class Engine
    {
        /// <summary>
        /// Every frame advances game time by exactly 1/30 s, times timeScale, so runs repeat the
        /// same way whatever the host's speed; Unity instead measures deltaTime from the real frame
        /// times.
        /// </summary>
        public const float FrameTime = 1f / 30f;
        public static Action<string> Output = Console.WriteLine;
        /// <summary>Builds the named scene; set by the host, called by Load inside a scene build.</summary>
        public static Action<string> SceneBuilder;
        public static string LoadedScene;
        public static List<string> Errors = new List<string>();
        internal static bool Building;
        internal static List<GameObject> Roots = new List<GameObject>();
        internal static List<KeyValuePair<Object, float>> Destroys = new List<KeyValuePair<Object, float>>();
        internal static List<Invocation> Invokes = new List<Invocation>();
        internal static event Action Ticks;
        static string pendingScene;
        static HashSet<long> touching = new HashSet<long>();

        public static void Log(string message) { Output?.Invoke(message); }

        /// <summary>Unloads the scene and builds the named one; scripts wake when the build ends.</summary>
        public static void Load(string scene)
        {
            Clear();
            Building = true;
            try { SceneBuilder?.Invoke(scene); }
            finally { Building = false; }
            LoadedScene = scene;
            Log("[scene " + scene + " loaded]");
            foreach (GameObject root in Roots.ToList()) root.Refresh();
        }

        /// <summary>Destroys every scene object, with OnDisable and OnDestroy, as a scene unload does.</summary>
        public static void Clear()
        {
            foreach (GameObject root in Roots.ToList()) root.DestroyNow();
            Roots.Clear();
            Destroys.Clear();
            Invokes.Clear();
            touching.Clear();
        }

        /// <summary>Keeps the object out of the scene: it gets no messages and Find does not see it.</summary>
        public static GameObject Prefab(GameObject go)
        {
            Roots.Remove(go);
            go.prefab = true;
            return go;
        }

        /// <summary>Every object of the scene (prefabs are not), in scene order.</summary>
        public static IEnumerable<GameObject> All()
        {
            foreach (GameObject root in Roots.ToList())
                foreach (GameObject go in root.Tree()) yield return go;
        }

        internal static IEnumerable<MonoBehaviour> LiveScripts()
        {
            return All().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(m => m.isOn).ToList();
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
            catch (Exception e) { Report(e); }
        }

        static void Report(Exception e)
        {
            string text = e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace;
            Errors.Add(text);
            Log(text);
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>One frame: Start, physics, Update, invokes, tweens, LateUpdate, OnGUI, then the
        /// destroys and the scene load that were asked for during it.</summary>
        public static void Frame()
        {
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.unscaledDeltaTime = FrameTime;
            Time.time += Time.deltaTime;
            Input.BeginFrame();
            foreach (MonoBehaviour mb in LiveScripts())
                if (!mb.started && mb.isOn) { mb.started = true; Guard(() => mb.Call("Start")); }
            // Physics steps once per frame with the frame's deltaTime, and not at all while
            // timeScale is 0; Unity steps on its own fixed timestep and calls FixedUpdate, which
            // no script receives in this stub.
            if (Time.deltaTime > 0) Physics();
            foreach (MonoBehaviour mb in LiveScripts())
                if (mb.started && mb.isOn) Guard(() => mb.Call("Update"));
            foreach (Invocation inv in Invokes.Where(i => i.due <= Time.time).OrderBy(i => i.due).ToList())
            {
                Invokes.Remove(inv);
                if (inv.target != null) Guard(() => inv.target.Call(inv.method));
            }
            Guard(() => Ticks?.Invoke());
            foreach (MonoBehaviour mb in LiveScripts())
                if (mb.started && mb.isOn) Guard(() => mb.Call("LateUpdate"));
            GUI.Drawn.Clear();
            foreach (MonoBehaviour mb in LiveScripts())
                if (mb.started && mb.isOn) Guard(() => mb.Call("OnGUI"));
            foreach (var d in Destroys.Where(d => d.Value <= Time.time).ToList())
            {
                Destroys.Remove(d);
                if (d.Key is GameObject go) go.DestroyNow();
                else if (d.Key is Component c && !c.destroyed) c.gameObject.RemoveNow(c);
            }
            Input.EndFrame();
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                Load(scene);
            }
        }

        internal static void RequestLoad(string scene) { pendingScene = scene; }

        static void Physics()
        {
            List<BoxCollider> boxes = new List<BoxCollider>();
            foreach (GameObject go in All().Where(g => g.activeInHierarchy).ToList())
            {
                Rigidbody body = go.GetComponent<Rigidbody>();
                if (body != null && !body.isKinematic)
                {
                    if (body.useGravity) body.velocity += new Vector3(0, -9.81f, 0) * Time.deltaTime;
                    go.transform.position += body.velocity * Time.deltaTime;
                }
                boxes.AddRange(go.components.OfType<BoxCollider>().Where(b => b.enabled));
            }
            HashSet<long> now = new HashSet<long>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider a = boxes[i], b = boxes[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    // A pair is skipped only when neither box has a body or both share one; Unity
                    // sends no collision messages between a kinematic body and a static or
                    // kinematic collider, which in this stub still collide.
                    if ((ra == null && rb == null) || ra == rb) continue;
                    Vector3 min, max;
                    if (!a.Overlaps(b, out min, out max)) continue;
                    long key = Math.Min(a.id, b.id) * 1000000L + Math.Max(a.id, b.id);
                    now.Add(key);
                    // Only the first frame of an overlap sends OnCollisionEnter; Unity also sends
                    // OnCollisionStay and OnCollisionExit, and OnTriggerEnter for triggers, none
                    // of which exist here, and it pushes bodies apart, while here they pass
                    // through each other.
                    if (touching.Contains(key)) continue;
                    Vector3 point = (min + max) * 0.5f;
                    a.SendCollision(b, point);
                    b.SendCollision(a, point);
                }
            touching = now;
        }
    }

    internal class Invocation
    {
        public MonoBehaviour target;
        public string method;
        public float due;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        static int nextId;
        internal readonly int id = ++nextId;
        internal bool destroyed;
        string objectName = string.Empty;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override string ToString() { return name; }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = source.CloneInto(null, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            copy.name = source.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.Roots.Add(copy);
            copy.Refresh();
            return original is Component oc ? copy.GetComponent(oc.GetType()) : copy;
        }

        /// <summary>Copies what Unity serializes: public and [SerializeField] fields of scripts, all
        /// state of engine components; references inside the copied tree point at the copies.</summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Transform) return;
            bool script = from is MonoBehaviour;
            if (from is Behaviour fb) ((Behaviour)to).enabledFlag = fb.enabledFlag;
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly) continue;
                    if (script && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(to, MapValue(f.GetValue(from), map));
                }
        }

        static object MapValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
            if (value is Material m) return new Material(m);
            if (value is Array a)
            {
                Array result = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) result.SetValue(MapValue(a.GetValue(i), map), i);
                return result;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList result = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) result.Add(MapValue(item, map));
                return result;
            }
            return value;
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            Engine.Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        public static void DestroyObject(Object obj) { Destroy(obj, 0f); }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Engine.All())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (type.IsInstanceOfType(c)) return c;
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true;
        internal bool prefab;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.go = this;
            components.Add(transform);
            Engine.Roots.Add(this);
        }

        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return selfActive; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !selfActive) return false;
                Transform p = transform.parentTransform;
                return p == null ? !prefab && Engine.Roots.Contains(this) : p.go.activeInHierarchy;
            }
        }

        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            selfActive = value;
            Refresh();
        }

        public void SetActiveRecursively(bool state)
        {
            foreach (GameObject go in Tree()) go.selfActive = state;
            Refresh();
        }

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (Transform child in transform.children.ToList())
                foreach (GameObject go in child.go.Tree()) yield return go;
        }

        /// <summary>Sends Awake, OnEnable and OnDisable to scripts whose live state changed.</summary>
        internal void Refresh()
        {
            if (Engine.Building) return;
            foreach (GameObject go in Tree().ToList())
            {
                bool live = go.activeInHierarchy;
                foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
                {
                    if (mb.destroyed) continue;
                    if (live && !mb.awoken) { mb.awoken = true; Engine.Guard(() => mb.Call("Awake")); }
                    bool on = go.activeInHierarchy && mb.enabledFlag;
                    if (on && !mb.isOn) { mb.isOn = true; Engine.Guard(() => mb.Call("OnEnable")); }
                    else if (!on && mb.isOn) { mb.isOn = false; Engine.Guard(() => mb.Call("OnDisable")); }
                }
            }
        }

        internal GameObject CloneInto(Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(name);
            Engine.Roots.Remove(copy);
            copy.tag = tag;
            copy.selfActive = selfActive;
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.parentTransform = parent;
            if (parent != null) parent.children.Add(copy.transform);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localEulerAngles = transform.localEulerAngles;
            copy.transform.localScale = transform.localScale;
            foreach (Component c in components)
            {
                if (c is Transform) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.go = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in transform.children) child.go.CloneInto(copy.transform, map);
            return copy;
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            Transform p = transform.parentTransform;
            if (p != null) p.children.Remove(transform);
            Engine.Roots.Remove(this);
            foreach (GameObject go in Tree().ToList())
                foreach (Component c in go.components.ToList()) go.Retire(c);
            foreach (GameObject go in Tree().ToList()) go.destroyed = true;
        }

        internal void RemoveNow(Component c)
        {
            Retire(c);
            components.Remove(c);
        }

        void Retire(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.isOn) { mb.isOn = false; Engine.Guard(() => mb.Call("OnDisable")); }
                if (mb.awoken) Engine.Guard(() => mb.Call("OnDestroy"));
            }
            c.destroyed = true;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Refresh();
            return c;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
                foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToList())
                    Engine.Guard(() => { if (mb.Call(methodName, value)) received = true; });
            // Unity reports a missing receiver as an error; in this stub it is only a log line and
            // is not added to Engine.Errors.
            if (!received && options == SendMessageOptions.RequireReceiver)
                Engine.Log("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            // Only an exact name matches; Unity's Find also accepts a path such as "Parent/Child",
            // which here finds nothing unless some object has that whole string as its name.
            return Engine.All().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool active { get { return go.active; } set { go.active = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public void SendMessage(string methodName) { go.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
        public Renderer renderer { get { return go.renderer; } }
        public Camera camera { get { return go.camera; } }
        public Rigidbody rigidbody { get { return go.rigidbody; } }
        public Collider collider { get { return go.collider; } }
        public Animation animation { get { return go.animation; } }
        public ParticleEmitter particleEmitter { get { return go.particleEmitter; } }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set { enabledFlag = value; go.Refresh(); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, isOn, started;
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        /// <summary>The script's method of that name, on its class or a base, at any access level.</summary>
        internal static MethodInfo ScriptMethod(Type type, string name)
        {
            string key = type.FullName + "." + name;
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            methods[key] = found;
            return found;
        }

        /// <summary>Calls the script's method of that name if it has one; false when it has none.</summary>
        internal bool Call(string name, object value = null)
        {
            MethodInfo m = ScriptMethod(GetType(), name);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                if (value != null && !pt.IsInstanceOfType(value) && value is IConvertible)
                    value = Convert.ChangeType(value, pt, CultureInfo.InvariantCulture);
                args = new object[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
            }
            m.Invoke(this, args);
            return true;
        }

        public void Invoke(string methodName, float time)
        {
            Engine.Invokes.Add(new Invocation { target = this, method = methodName, due = Time.time + time });
        }

        public static void print(object message) { Debug.Log(message); }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        Vector3 localEuler;
        public Vector3 localScale = new Vector3(1, 1, 1);

        internal Transform() { }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Vector3 localEulerAngles { get { return Wrap(localEuler); } set { localEuler = value; } }

        public Vector3 eulerAngles
        {
            get { return parentTransform == null ? Wrap(localEuler) : Wrap(parentTransform.eulerAngles + localEuler); }
            set { localEuler = parentTransform == null ? value : value - parentTransform.eulerAngles; }
        }

        public Quaternion rotation { get { return new Quaternion(eulerAngles); } set { eulerAngles = value.eulerAngles; } }

        static Vector3 Wrap(Vector3 e)
        {
            return new Vector3(((e.x % 360) + 360) % 360, ((e.y % 360) + 360) % 360, ((e.z % 360) + 360) % 360);
        }

        internal Vector3 lossyScale
        {
            get
            {
                Vector3 s = localScale;
                for (Transform p = parentTransform; p != null; p = p.parentTransform)
                    s = new Vector3(s.x * p.localScale.x, s.y * p.localScale.y, s.z * p.localScale.z);
                return s;
            }
        }

        /// <summary>Setting the parent keeps the world position, as Unity does.</summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 world = position;
                Vector3 euler = eulerAngles;
                if (parentTransform != null) parentTransform.children.Remove(this);
                else Engine.Roots.Remove(go);
                parentTransform = value;
                if (value != null) value.children.Add(this);
                else Engine.Roots.Add(go);
                position = world;
                eulerAngles = euler;
                go.Refresh();
            }
        }

        public int childCount { get { return children.Count; } }
        public int GetChildCount() { return children.Count; }
        public Transform GetChild(int index) { return children[index]; }
        public Transform FindChild(string name) { return children.FirstOrDefault(c => c.name == name); }
        public void Translate(Vector3 translation) { position += translation; }
        /// <summary>
        /// The angle is added to the Euler angles along the axis, so axis (0, 0, 2) with angle 90
        /// adds 90 to z; Unity turns the rotation about the axis, which can give other angles once
        /// the object is turned about more than one axis.
        /// </summary>
        public void Rotate(Vector3 axis, float angle) { localEuler += axis.normalized * angle; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material mat;
        public Material material { get { return mat ?? (mat = new Material()); } set { mat = value; } }
    }

    public class Material
    {
        public Color color = new Color(1, 1, 1, 1);
        public Vector2 mainTextureOffset;
        public Material() { }
        public Material(Material source) { color = source.color; mainTextureOffset = source.mainTextureOffset; }
    }

    public class TrailRenderer : Renderer { public float time; }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float aspect = 1f;

        /// <summary>The first enabled camera tagged MainCamera, else null.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.All())
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.enabled) return c;
                    }
                return null;
            }
        }

        public static Camera mainCamera { get { return main; } }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public float pitch = 1f;
        bool playing;
        public bool isPlaying { get { return playing && go.activeInHierarchy; } }

        public void Play()
        {
            // Play only sets a flag and no sound is made; isPlaying then stays true until Stop or
            // until the object goes inactive, where Unity's turns false when a clip that does not
            // loop reaches its end.
            if (go.activeInHierarchy && enabled) playing = true;
        }

        public void Stop() { playing = false; }
    }

    public class AnimationState
    {
        public float speed = 1f;
        public float length;
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> clips = new Dictionary<string, AnimationState>();
        string firstClip, current, queued;
        float startedAt;

        /// <summary>Adds a clip of the given length in seconds; 0 plays until stopped.</summary>
        public void AddClip(string name, float length)
        {
            clips[name] = new AnimationState { length = length };
            if (firstClip == null) firstClip = name;
        }

        public AnimationState this[string name] { get { return clips.TryGetValue(name, out AnimationState s) ? s : null; } }

        public bool Play() { return Play(firstClip); }

        public bool Play(string name)
        {
            if (name == null || !clips.ContainsKey(name)) return false;
            current = name;
            queued = null;
            startedAt = Time.time;
            return true;
        }

        public void PlayQueued(string name) { if (isPlaying) queued = name; else Play(name); }

        public bool isPlaying
        {
            get
            {
                if (current == null) return false;
                AnimationState s = clips[current];
                // A queued clip starts only when isPlaying is read, but from the time the first
                // clip ended: a 2 s clip at speed 2 started at time 10 ends at 11, so a read at
                // 11.5 makes the queued clip current with its start set to 11.
                if (s.length <= 0 || (Time.time - startedAt) * Math.Abs(s.speed) < s.length) return true;
                if (queued == null) { current = null; return false; }
                float end = startedAt + s.length / Math.Abs(s.speed);
                current = queued;
                queued = null;
                startedAt = end;
                return isPlaying;
            }
        }
    }

    public class ParticleEmitter : Component
    {
        public bool emit;
        public float minSize, maxSize, minEnergy, maxEnergy, minEmission, maxEmission;
    }

    public class ParticleSystem : Component
    {
        public float emissionRate;
        public Color startColor = new Color(1, 1, 1, 1);
        public bool enableEmission = true;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1f;

        /// <summary>A force applied over one 0.02 s physics step.</summary>
        public void AddForce(Vector3 force) { velocity += force * (0.02f / mass); }
    }

    public class Collider : Component
    {
        public bool enabled = true;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody r = t.GetComponent<Rigidbody>();
                    if (r != null) return r;
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);
        public Vector3 center;

        internal void Bounds(out Vector3 min, out Vector3 max)
        {
            // The box is kept axis-aligned: the transform's rotation is ignored and a negative
            // scale counts as positive, while Unity's box collider turns with its transform.
            Vector3 s = transform.lossyScale;
            Vector3 half = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
            Vector3 c = transform.position + center;
            min = c - half;
            max = c + half;
        }

        internal bool Overlaps(BoxCollider other, out Vector3 min, out Vector3 max)
        {
            Vector3 a0, a1, b0, b1;
            Bounds(out a0, out a1);
            other.Bounds(out b0, out b1);
            min = new Vector3(Math.Max(a0.x, b0.x), Math.Max(a0.y, b0.y), Math.Max(a0.z, b0.z));
            max = new Vector3(Math.Min(a1.x, b1.x), Math.Min(a1.y, b1.y), Math.Min(a1.z, b1.z));
            return min.x < max.x && min.y < max.y && min.z < max.z;
        }

        internal void SendCollision(BoxCollider other, Vector3 point)
        {
            Collision collision = new Collision { contacts = new[] { new ContactPoint { point = point, thisCollider = this, otherCollider = other } } };
            GameObject owner = go;
            Rigidbody body = attachedRigidbody;
            foreach (GameObject target in new[] { owner, body != null ? body.gameObject : owner }.Distinct())
                foreach (MonoBehaviour mb in target.components.OfType<MonoBehaviour>().ToList())
                {
                    MethodInfo m = MonoBehaviour.ScriptMethod(mb.GetType(), "OnCollisionEnter");
                    if (m != null) Engine.Guard(() => m.Invoke(mb, m.GetParameters().Length == 1 ? new object[] { collision } : null));
                }
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Collider thisCollider;
        public Collider otherCollider;
    }

    public class Collision
    {
        public ContactPoint[] contacts;
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public bool Contains(Vector2 p) { return p.x >= x && p.x < x + width && p.y >= y && p.y < y + height; }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:0.#}, {1:0.#}, {2:0.#}, {3:0.#})", x, y, width, height); }
    }

    public struct Matrix4x4
    {
        /// <summary>
        /// Only the x and y scale are kept, so GUI.matrix can scale draws but cannot move or turn
        /// them, unlike Unity's full 4x4 matrix.
        /// </summary>
        public float m00, m11;
        public static Matrix4x4 identity { get { return new Matrix4x4 { m00 = 1, m11 = 1 }; } }
        public static Matrix4x4 Scale(Vector3 v) { return new Matrix4x4 { m00 = v.x, m11 = v.y }; }
    }

    /// <summary>Immediate-mode drawing: each frame's draws are recorded in screen pixels, top-left origin.</summary>
    public static class GUI
    {
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static List<KeyValuePair<Texture, Rect>> Drawn = new List<KeyValuePair<Texture, Rect>>();

        public static void DrawTexture(Rect position, Texture image)
        {
            if (image == null) return;
            Drawn.Add(new KeyValuePair<Texture, Rect>(image, new Rect(position.x * matrix.m00, position.y * matrix.m11,
                position.width * matrix.m00, position.height * matrix.m11)));
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0})", x, y); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

        public Vector3 normalized
        {
            get
            {
                float m = magnitude;
                return m > 1e-5f ? this / m : zero;
            }
        }

        public void Normalize() { this = normalized; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
        public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0}, {2:0.0})", x, y, z); }
    }

    /// <summary>A rotation kept as Euler angles, which is all the scripts read or write.</summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public Quaternion(Vector3 euler) { eulerAngles = euler; }
        public static Quaternion identity { get { return new Quaternion(Vector3.zero); } }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1) { }
    }

    public static class Mathf
    {
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int i) { return Math.Abs(i); }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        static int seedValue;

        public static int seed
        {
            get { return seedValue; }
            set { seedValue = value; rng = new System.Random(value); }
        }

        /// <summary>Whole numbers: max excluded. Floats: both ends included.</summary>
        public static int Range(int min, int max) { return max > min ? rng.Next(min, max) : min; }

        public static float Range(float min, float max) { return min + (max - min) * (rng.Next(0, (1 << 24) + 1) / (float)(1 << 24)); }
    }

    public static class Time
    {
        public static float deltaTime, unscaledDeltaTime, time;
        public static float timeScale = 1f;
    }

    public enum KeyCode { None = 0, Escape = 27 }

    /// <summary>One finger (mouse button 0), the tilt and the keys, set by the host between frames.</summary>
    public static class Input
    {
        public static bool touching;
        public static Vector3 mousePosition;
        public static Vector3 acceleration;
        static bool wasTouching, down, up;
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static HashSet<KeyCode> keysThisFrame = new HashSet<KeyCode>();

        public static void PressKey(KeyCode key) { pressed.Add(key); }

        internal static void BeginFrame()
        {
            down = touching && !wasTouching;
            up = !touching && wasTouching;
            keysThisFrame.Clear();
            keysThisFrame.UnionWith(pressed);
            pressed.Clear();
        }

        internal static void EndFrame() { wasTouching = touching; }

        public static bool GetMouseButton(int button) { return button == 0 && touching; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static bool GetKeyDown(KeyCode key) { return keysThisFrame.Contains(key); }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 480 by 854 pixels unless the host changes these fields;
        /// Unity reports the real display.
        /// </summary>
        public static int width = 480;
        public static int height = 854;
        public static int sleepTimeout;
    }

    public enum SystemLanguage { English }

    public static class Application
    {
        public static int targetFrameRate;
        /// <summary>
        /// English unless the host sets another value; Unity reads the device's language.
        /// </summary>
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static List<string> OpenedURLs = new List<string>();

        /// <summary>Loads at the end of the frame: the scene goes and the host builds the named one.</summary>
        public static void LoadLevel(string name) { Engine.RequestLoad(name); }

        public static void OpenURL(string url)
        {
            // The URL is only recorded and logged; no browser is opened.
            OpenedURLs.Add(url);
            Engine.Log("[url " + url + "]");
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild = false;
        public static void Log(object message) { Engine.Log(message == null ? "Null" : message.ToString()); }
    }

    /// <summary>Kept in memory; Open names the file it is loaded from and Save writes to.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();
        static string file;

        public static void Open(string path)
        {
            file = path;
            values.Clear();
            if (path == null || !File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] p = line.Split('\t');
                if (p.Length != 3) continue;
                string key = Uri.UnescapeDataString(p[1]);
                if (p[0] == "int") values[key] = int.Parse(p[2], CultureInfo.InvariantCulture);
                else if (p[0] == "float") values[key] = float.Parse(p[2], CultureInfo.InvariantCulture);
                else values[key] = Uri.UnescapeDataString(p[2]);
            }
        }

        public static void Save()
        {
            // Nothing reaches disk unless Save is called after Open; Unity also writes the prefs
            // by itself on quit, which this stub never does.
            if (file == null) return;
            File.WriteAllLines(file, values.Select(v => (v.Value is int ? "int" : v.Value is float ? "float" : "string") + "\t" +
                Uri.EscapeDataString(v.Key) + "\t" + (v.Value is string s ? Uri.EscapeDataString(s) : Convert.ToString(v.Value, CultureInfo.InvariantCulture))));
        }

        static T Get<T>(string key, T defaultValue) { return values.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }

        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static string GetString(string key) { return Get(key, string.Empty); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static void SetString(string key, string value) { values[key] = value; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }
    }

    /// <summary>A Java object or class reached through JNI; here, a class of the Android stand-in
    /// found by its Java name, its methods and fields called by name.</summary>
    public class AndroidJavaObject : IDisposable
    {
        internal object instance;
        internal Type type;

        public AndroidJavaObject(string className, params object[] args)
        {
            type = JavaType(className);
            instance = Activator.CreateInstance(type, args.Select(Unwrap).ToArray());
        }

        internal AndroidJavaObject(Type type, object instance) { this.type = type; this.instance = instance; }

        internal static Type JavaType(string className)
        {
            Type found = typeof(Engine).Assembly.GetTypes()
                .FirstOrDefault(t => t.GetCustomAttribute<AndroidDevice.JavaClassAttribute>()?.Name == className);
            if (found == null) throw new Exception("java.lang.ClassNotFoundException: " + className);
            return found;
        }

        static object Unwrap(object arg) { return arg is AndroidJavaObject o ? o.instance : arg; }

        static T Wrap<T>(object value)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)(value == null ? null : new AndroidJavaObject(value.GetType(), value));
            return (T)value;
        }

        object Invoke(object target, string method, object[] args)
        {
            // The first public method with that name and argument count is taken, so overloads
            // with equal counts are not told apart by parameter type as JNI signatures are;
            // failures throw a plain Exception carrying the Java error name, where Unity throws
            // AndroidJavaException.
            MethodInfo m = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length && x.IsStatic == (target == null));
            if (m == null) throw new Exception("java.lang.NoSuchMethodError: " + method);
            ParameterInfo[] ps = m.GetParameters();
            object[] values = args.Select((a, i) => Unwrap(a) is IConvertible c && !ps[i].ParameterType.IsInstanceOfType(c)
                ? Convert.ChangeType(c, ps[i].ParameterType, CultureInfo.InvariantCulture) : Unwrap(a)).ToArray();
            try { return m.Invoke(target, values); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
        }

        public void Call(string methodName, params object[] args) { Invoke(instance, methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return Wrap<T>(Invoke(instance, methodName, args)); }
        public void CallStatic(string methodName, params object[] args) { Invoke(null, methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Wrap<T>(Invoke(null, methodName, args)); }

        public T GetStatic<T>(string fieldName)
        {
            MemberInfo member = type.GetMember(fieldName, BindingFlags.Public | BindingFlags.Static).First();
            return Wrap<T>(member is FieldInfo f ? f.GetValue(null) : ((PropertyInfo)member).GetValue(null));
        }

        public void SetStatic<T>(string fieldName, T value) { type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static).SetValue(null, value); }

        public void Dispose() { instance = null; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(JavaType(className), null) { }
    }
}
