// Stand-in for the Unity engine's player loop (UnityEngine): the scene's registries, Instantiate's
// copying, the frame loop with its messages and coroutines, and the deferred destroys. The example
// host drives it through Frame, MakePrefab and Reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<GameObject> pending = new List<GameObject>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, float at, int frame)> coroutines = new List<(MonoBehaviour, IEnumerator, float, int)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Where Debug.Log and the exceptions of behaviours go; the host prints them.</summary>
        public static Action<string> Log = Console.WriteLine;
        public static Action<Exception> Error = e => Console.Error.WriteLine("error: " + e);

        /// <summary>Every game object of the scene, active or not, in creation order.</summary>
        public static IEnumerable<GameObject> SceneObjects => objects;

        public static void Reset()
        {
            objects.Clear();
            components.Clear();
            pending.Clear();
            coroutines.Clear();
            Time.time = 0;
            Time.timeScale = 1;
            Time.frameCount = 0;
            Input.Clear();
            Physics.touching.Clear();
            RenderTexture.active = null;
            RenderTexture.pool.Clear();
            RenderSettings.skybox = null;
            RenderSettings.ambientSkyColor = RenderSettings.ambientEquatorColor = RenderSettings.ambientGroundColor = default;
            Networking.NetworkClient.CloseAll();
        }

        /// <summary>Turns a built hierarchy into an asset: out of the scene, never found, started or updated.</summary>
        public static void MakePrefab(GameObject root)
        {
            foreach (var g in root.Tree())
            {
                g.asset = true;
                objects.Remove(g);
                components.RemoveAll(c => c.gameObject == g);
                g.components.ForEach(Deserialize);
            }
        }

        /// <summary>For the host, once the scene is built: its serialized fields as the engine loads them.</summary>
        public static void LoadScene() => components.ForEach(Deserialize);

        /// <summary>A loaded or copied component's serialized strings, arrays and lists are never null.</summary>
        static void Deserialize(Component c)
        {
            foreach (var f in Fields(c.GetType()).Where(f => f.GetValue(c) == null))
            {
                if (f.FieldType == typeof(string)) f.SetValue(c, "");
                else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (typeof(IList).IsAssignableFrom(f.FieldType) && f.FieldType.IsGenericType) f.SetValue(c, Activator.CreateInstance(f.FieldType));
            }
        }

        /// <summary>One step of 0.02 s of game time.</summary>
        public static void Frame()
        {
            RunStarts();
            // FixedUpdate and the physics step run exactly once per frame here; Unity runs them
            // zero or more times per frame, depending on its fixed timestep.
            Send("FixedUpdate");
            Physics.Step();
            RunStarts();
            Networking.NetworkClient.Dispatch();
            Send("Update");
            foreach (var agent in Live<AI.NavMeshAgent>()) agent.Step();
            RunCoroutines();
            Send("LateUpdate");
            DestroyPending();
            Input.Clear();
            Time.time += Time.deltaTime;
            Time.frameCount++;
        }

        internal static IEnumerable<T> Live<T>() where T : Component
            => components.OfType<T>().Where(c => c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled)).ToList();

        static void RunStarts()
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToList())
            {
                if (!b.started && !b.Dead && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
        }

        static void Send(string message)
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToList())
                if (b.started && !b.Dead && b.isActiveAndEnabled) Call(b, message);
        }

        /// <summary>Calls a message by name, private ones too; an exception is logged and the loop goes on.</summary>
        internal static bool Call(MonoBehaviour b, string message, params object[] args)
        {
            var type = b.GetType();
            if (!methods.TryGetValue((type, message), out var method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, Declared);
                methods[(type, message)] = method;
            }
            try { method?.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return method != null;
        }

        /// <summary>Awake and OnEnable when a behaviour becomes active and enabled, OnDisable when it stops being so.</summary>
        internal static void Toggled(MonoBehaviour b, bool was)
        {
            bool now = b.isActiveAndEnabled;
            // Awake is called only once the behaviour is both active and enabled; Unity calls
            // Awake on a script of an active object even when that script is disabled.
            if (now && !b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (now != was) Call(b, now ? "OnEnable" : "OnDisable");
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            try
            {
                if (routine.MoveNext())
                    coroutines.Add((owner, routine, Time.time + (routine.Current is WaitForSeconds w ? w.seconds : 0), Time.frameCount));
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void RunCoroutines()
        {
            var due = coroutines.Where(c => c.frame < Time.frameCount && c.at <= Time.time + 1e-4f).ToList();
            coroutines.RemoveAll(c => due.Contains(c) || !c.owner || !c.owner.gameObject.activeInHierarchy);
            foreach (var c in due)
                if (c.owner && c.owner.gameObject.activeInHierarchy) Resume(c.owner, c.routine);
        }

        static void DestroyPending()
        {
            foreach (var root in pending.ToList())
            {
                if (root.destroyed) continue;
                // Destroyed behaviours get OnDisable here but no OnDestroy, which Unity also
                // sends.
                foreach (var b in root.Behaviours())
                    if (b.isActiveAndEnabled) Call(b, "OnDisable");
                root.transform.parent?.children.Remove(root.transform);
                foreach (var g in root.Tree()) g.destroyed = true;
            }
            pending.Clear();
            objects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.Dead);
        }

        /// <summary>
        /// Copies the whole hierarchy: every component a new instance whose serialized fields are copied,
        /// references into the copied hierarchy pointed at their counterparts.
        /// </summary>
        internal static GameObject Clone(GameObject original, Vector3? position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var copy = Copy(original, null, map);
            copy.name = original.name + "(Clone)";
            copy.transform.localPosition = position ?? original.transform.position;
            copy.transform.localRotation = position.HasValue ? rotation : original.transform.rotation;
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform))
                {
                    foreach (var f in Fields(from.GetType())) f.SetValue(pair.Value, Map(f.GetValue(from), map));
                    Deserialize((Component)pair.Value);
                }
            foreach (var b in copy.Behaviours()) Toggled(b, false);
            return copy;
        }

        static GameObject Copy(GameObject from, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(from.name) { tag = from.tag, active = from.active };
            map[from] = go;
            map[from.transform] = go.transform;
            go.transform.SetParent(parent);
            go.transform.localPosition = from.transform.localPosition;
            go.transform.localRotation = from.transform.localRotation;
            foreach (var c in from.components.Where(c => !(c is Transform)))
            {
                var n = (Component)Activator.CreateInstance(c.GetType());
                go.Attach(n);
                map[c] = n;
            }
            foreach (var child in from.transform.children) Copy(child.gameObject, go.transform, map);
            return go;
        }

        /// <summary>Public and [SerializeField] fields; every field of the stand-in's own components.</summary>
        static FieldInfo[] Fields(Type type)
        {
            if (fields.TryGetValue(type, out var list)) return list;
            var found = new List<FieldInfo>();
            for (var t = type; t != typeof(Component); t = t.BaseType)
                if (t != typeof(MonoBehaviour) && t != typeof(Transform))
                    found.AddRange(t.GetFields(Declared).Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute))
                        && (t.Assembly == typeof(Object).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField)))));
            return fields[type] = found.ToArray();
        }

        static object Map(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var counterpart) ? counterpart : o;
                case Array array when array.Rank == 1:
                    var a = (Array)array.Clone();
                    for (int i = 0; i < a.Length; i++) a.SetValue(Map(a.GetValue(i), map), i);
                    return a;
                case IList list when value.GetType().IsGenericType:
                    var l = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) l.Add(Map(item, map));
                    return l;
                default:
                    return value;
            }
        }
    }
}
