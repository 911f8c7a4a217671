// Stand-in for the Unity engine's player loop: message dispatch, coroutines, frames, scenes,
// prefabs, Instantiate and Destroy. Its public members are the hooks through which the start plays
// the part of Unity's editor and player: choose the data folder, register scenes, make prefabs,
// run frames and set the device's input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal const string DontDestroyScene = "DontDestroyOnLoad";
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, double at)> destroyQueue = new List<(Object, double)>();
        static readonly List<(string scene, AsyncOperation op)> loads = new List<(string, AsyncOperation)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        // While a scene is built or a copy is made, Awake and OnEnable wait in this list.
        static List<MonoBehaviour> heldBack;
        static int prefabDepth;
        internal static string activeScene = "";
        internal static string guiClick;

        /// <summary>Exceptions thrown by the game's scripts; Unity logs them and goes on.</summary>
        public static readonly List<string> Errors = new List<string>();

        /// <summary>Drops every object and scene and starts a new session on the data folder.</summary>
        public static void Reset(string dataPath, int seed)
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear(); coroutines.Clear(); destroyQueue.Clear(); loads.Clear(); scenes.Clear(); Errors.Clear();
            heldBack = null; activeScene = ""; guiClick = null;
            Time.Reset();
            Input.Reset();
            Physics.Reset();
            DG.Tweening.DOTween.Clear();
            Application.persistentDataPath = dataPath;
            PlayerPrefs.Open(dataPath);
            Random.InitState(seed);
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// <summary>Objects made inside make are a prefab: outside every scene, never updated nor found.</summary>
        public static GameObject Prefab(Func<GameObject> make)
        {
            prefabDepth++;
            try { return make(); }
            finally { prefabDepth--; }
        }

        public static void PointerDown(Vector3 position) { Input.mousePosition = position; Input.held = Input.down = true; }
        public static void PointerMove(Vector3 position) { Input.mousePosition = position; }
        public static void PointerUp() { Input.held = false; Input.up = true; }
        public static void ClickGUI(string label) { guiClick = label; }
        public static void Pause(bool paused) { foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>()) if (mb.live) Send(mb, "OnApplicationPause", paused); }
        /// <summary>
        /// Only PlayerPrefs are saved here; Unity also sends OnApplicationQuit to the scripts when
        /// the app quits.
        /// </summary>
        public static void Quit() { PlayerPrefs.Save(); }

        /// <summary>Runs frames for the given seconds of game time at the target frame rate.</summary>
        public static void Run(float seconds)
        {
            for (int n = (int)Math.Ceiling(seconds / Time.frameLength - 1e-4); n > 0; n--)
                Frame();
        }

        public static void Frame()
        {
            Time.Advance();
            // One snapshot serves the whole frame; what is made during it starts in the next.
            MonoBehaviour[] all = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (MonoBehaviour mb in all)
                if (mb.live && !mb.started && !mb.destroyed)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            if (Time.deltaTime > 0)
            {
                // FixedUpdate runs once per frame here, with that frame's deltaTime; Unity runs it
                // at the fixed timestep, zero or more times per frame.
                Each(all, "FixedUpdate");
                Physics.Step(Time.deltaTime);
            }
            Each(all, "Update");
            RunCoroutines();
            Each(all, "LateUpdate");
            Each(all, "OnGUI");
            DG.Tweening.DOTween.Step(Time.deltaTime);
            foreach (var due in destroyQueue.Where(d => d.at <= Time.timeD + 1e-6).ToList())
            {
                destroyQueue.Remove(due);
                DestroyNow(due.obj);
            }
            foreach (var load in loads.ToList())
            {
                loads.Remove(load);
                Load(load.scene);
                load.op.isDone = true;
            }
            Input.down = Input.up = false;
            guiClick = null;
        }

        static void Each(MonoBehaviour[] all, string message)
        {
            foreach (MonoBehaviour mb in all)
                if (mb.started && mb.live && !mb.destroyed && mb.enabled)
                    Send(mb, message);
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
                methods[(type, name)] = m;
            }
            return m;
        }

        internal static void Send(MonoBehaviour mb, string message, object arg = null)
        {
            MethodInfo m = Method(mb.GetType(), message);
            if (m == null)
                return;
            try { m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        internal static void SendTo(GameObject go, string message, object arg)
        {
            if (!go.activeInHierarchy)
                return;
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
                if (mb.awoken && !mb.destroyed)
                    Send(mb, message, arg);
        }

        static void Report(Exception e)
        {
            Errors.Add(e.ToString());
            Console.Error.WriteLine(e);
        }

        // ---- Life cycle ----

        internal static void Register(GameObject go)
        {
            if (prefabDepth > 0)
            {
                go.isPrefab = true;
                return;
            }
            go.scene = activeScene;
            objects.Add(go);
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb && !c.gameObject.isPrefab)
            {
                if (heldBack != null)
                    heldBack.Add(mb);
                else if (c.gameObject.activeInHierarchy)
                    Wake(mb);
            }
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && !mb.live && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.live = true;
                Send(mb, "OnEnable");
            }
        }

        static void Sleep(MonoBehaviour mb)
        {
            if (mb.live)
            {
                mb.live = false;
                Send(mb, "OnDisable");
            }
            StopCoroutines(mb);
        }

        static IEnumerable<GameObject> Hierarchy(GameObject go) => new[] { go }.Concat(go.transform.children.ToList().SelectMany(t => Hierarchy(t.gameObject)));

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            if (go.isPrefab || heldBack != null || wasActive == go.activeInHierarchy)
                return;
            foreach (GameObject g in Hierarchy(go).ToList())
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (wasActive)
                        Sleep(mb);
                    else if (g.activeInHierarchy)
                        Wake(mb);
                }
        }

        internal static void KeepOnLoad(Transform t)
        {
            t.gameObject.scene = DontDestroyScene;
            t.children.ForEach(KeepOnLoad);
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj != null)
                destroyQueue.Add((obj, Time.timeD + delay));
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList())
                    DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToList())
                    DestroyNow(c);
                go.destroyed = true;
                go.transform.Attach(null);
                objects.Remove(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    Sleep(mb);
                    if (mb.awoken)
                        Send(mb, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }

        // ---- Coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                c.done = true;
                return c;
            }
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == owner)
                    c.done = true;
        }

        static void Advance(Coroutine c)
        {
            c.frame = Time.frameCount;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Report(e); more = false; }
            if (!more)
            {
                c.done = true;
                return;
            }
            c.wait = c.routine.Current;
            if (c.wait is WaitForSeconds w)
                c.resumeAt = Time.timeD + w.seconds;
        }

        static bool Ready(Coroutine c) => c.frame < Time.frameCount && (c.wait switch
        {
            WaitForSeconds _ => Time.timeD >= c.resumeAt - 1e-6,
            Coroutine inner => inner.done,
            AsyncOperation op => op.isDone,
            _ => true,
        });

        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToList())
                if (!c.done && Ready(c))
                    Advance(c);
            coroutines.RemoveAll(c => c.done);
        }

        // ---- Scenes ----

        internal static AsyncOperation QueueLoad(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.Log("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            loads.Add((name, op));
            return op;
        }

        internal static void Load(string name)
        {
            foreach (GameObject go in objects.ToList())
                if (go.scene != DontDestroyScene)
                    DestroyNow(go);
            activeScene = name;
            heldBack = new List<MonoBehaviour>();
            try { scenes[name](); }
            finally { WakeHeldBack(null); }
        }

        static void WakeHeldBack(List<MonoBehaviour> outer)
        {
            List<MonoBehaviour> list = heldBack;
            heldBack = outer;
            if (outer != null)
                outer.AddRange(list);
            else
                foreach (MonoBehaviour mb in list)
                    if (!mb.destroyed && mb.gameObject.activeInHierarchy)
                        Wake(mb);
        }

        // ---- Instantiate ----

        internal static T Instantiate<T>(T original, (Vector3 position, Quaternion rotation)? place) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<MonoBehaviour> outer = heldBack;
            heldBack = new List<MonoBehaviour>();
            try
            {
                GameObject copy = Clone(source, null, map);
                if (place.HasValue)
                {
                    copy.transform.position = place.Value.position;
                    copy.transform.rotation = place.Value.rotation;
                }
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from && !(from is Transform))
                        CopyFields(from, (Component)pair.Value, map);
            }
            finally { WakeHeldBack(outer); }
            return (T)map[original];
        }

        static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name + (parent is null ? "(Clone)" : "")) { tag = source.tag, layer = source.layer, active = source.activeSelf };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.Attach(parent);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localScale = source.transform.localScale;
            go.transform.rotation = source.transform.rotation;
            foreach (Component c in source.components)
                if (!(c is Transform))
                {
                    Component n = go.Attach(c.GetType());
                    map[c] = n;
                    if (n is MonoBehaviour mb)
                        heldBack.Add(mb);
                }
            foreach (Transform child in source.transform.children)
                Clone(child.gameObject, go.transform, map);
            return go;
        }

        /// <summary>Serialized fields (public, or [SerializeField]) are copied; references into the
        /// copied hierarchy point at the copies.</summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out Object copy) ? copy : o;
                case Array a:
                    Array array = (Array)a.Clone();
                    for (int i = 0; i < a.Length; i++)
                        array.SetValue(Remap(a.GetValue(i), map), i);
                    return array;
                case IList list when value.GetType().IsGenericType:
                    IList newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                        newList.Add(Remap(item, map));
                    return newList;
                // All other values are shared as they are, so a field that holds a plain class
                // instance or a dictionary points at the same object in the original and the copy;
                // Unity's Instantiate gives the copy its own serialized instance.
                default:
                    return value;
            }
        }
    }
}
