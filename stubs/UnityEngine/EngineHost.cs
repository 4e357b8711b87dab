// Stand-in for the Unity player loop: scene, frames, messages, coroutines, destroys and scene loads (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static Action<string> SceneBuilder;
        public static Action<string, GameObject> PrefabBuilder;   // the host's inspector values of a prefab, by its Resources path
        public static List<Assembly> GameAssemblies;
        public static string LoadedScene { get; private set; }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static string pendingLoad;
        internal static double now;
        internal static int frame;
        internal const float FrameTime = 1f / 60f;

        public static List<GameObject> RootObjects { get { return roots.Where(Object.Alive).ToList(); } }
        public static bool IsPlaceholder(GameObject go) { return Object.Alive(go) && go.placeholderDepth >= 0; }
        public static GameObject CreatePlaceholder(string name, Transform parent = null) { return Placeholders.Make(name, parent, 0, false); }
        public static void QueueTouch(Vector2 position, TouchPhase phase, int fingerId = 0) { Input.QueueTouch(position, phase, fingerId); }
        public static void QueueMouse(bool down, Vector2 position) { Input.QueueMouse(down, position); }
        public static void QueueKey(KeyCode key) { Input.QueueKey(key); }
        public static void LoadScene(string name) { Application.LoadLevel(name); Frame(); }
        /// <summary>
        /// Run steps whole frames of a fixed 1/60 s, so Run(0.5) gives ceil(30 − 0.0001) = 30
        /// frames and game time moves in exact steps, unlike Unity, where each frame lasts as long
        /// as it really takes.
        /// </summary>
        public static void Run(float seconds) { for (int n = (int)Math.Ceiling(seconds * 60.0 - 1e-4); n > 0; n--) Frame(); }
        public static void SendToAll(string message, object arg)
        {
            foreach (GameObject go in LiveObjects().ToList()) Send(go, message, arg, true, false);
        }

        public static void Reset()
        {
            foreach (GameObject go in roots.ToList()) DestroyNow(go);
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            pendingLoad = null;
            LoadedScene = null;
            now = 0;
            frame = 0;
            Input.Clear();
            AudioSource.playing.Clear();
            Resources.ClearCache();
            WWW.ClearCache();
            PlayerPrefs.Drop();
            Random.Reseed();
            Application.LastOpenedURL = null;
        }

        public static void Frame()
        {
            frame++;
            Input.BeginFrame();
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started || !Ready(mb)) continue;
                mb.started = true;
                if (Call(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
            }
            // FixedUpdate goes out once per frame here, unlike Unity, which runs it on its own
            // fixed timestep and may call it zero or several times in one frame.
            Phase("FixedUpdate");
            Phase("Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!Object.Alive(c.owner) || !c.owner.go.Live) c.done = true;
                else if (c.stepped != frame && c.Ready()) c.Step();
            }
            coroutines.RemoveAll(c => c.done);
            Phase("LateUpdate");
            AudioSource.Advance(FrameTime);
            now = frame / 60.0;
            for (int pass = 0; pass < 100; pass++)
            {
                var due = new List<Object>();
                pendingDestroy.RemoveAll(p => p.Value <= now + 1e-9 && Take(due, p.Key));
                if (due.Count == 0) break;
                foreach (Object o in due) DestroyNow(o);
            }
            if (pendingLoad != null)
            {
                string name = pendingLoad;
                pendingLoad = null;
                DoLoad(name);
            }
            behaviours.RemoveAll(b => b.destroyed);
        }

        static bool Take(List<Object> list, Object o) { list.Add(o); return true; }
        static bool Ready(MonoBehaviour mb) { return !mb.destroyed && mb.awoken && mb.enabled && mb.go.Live; }
        static void Phase(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.started && Ready(mb)) Call(mb, message);
        }

        internal static void RequestLoad(string name) { pendingLoad = name; }
        static void DoLoad(string name)
        {
            foreach (GameObject go in roots.ToList()) if (!go.keepOnLoad) DestroyNow(go);
            pendingDestroy.RemoveAll(p => !Object.Alive(p.Key));
            LoadedScene = name;
            // Every loaded scene starts with the same built camera, 720×1280 canvas and event
            // system, with the rest left to SceneBuilder, whereas Unity loads the contents saved
            // in the scene itself.
            GameObject cam = Placeholders.Make("Main Camera", null, 0, false);
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(360f, 640f, -10f);
            Camera camera = cam.AddComponent<Camera>();
            GameObject canvasGo = Placeholders.Make("Canvas", null, 0, false);
            canvasGo.tag = "MainCanvas";
            canvasGo.layer = 5;
            var rt = (RectTransform)canvasGo.transform;
            rt.sizeDelta = new Vector2(720f, 1280f);
            rt.position = new Vector3(360f, 640f, 0f);
            Canvas canvas = canvasGo.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = camera;
            var scaler = canvasGo.AddComponent<UI.CanvasScaler>();
            scaler.uiScaleMode = UI.CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(720f, 1280f);
            Placeholders.Make("EventSystem", null, 0, false).AddComponent<EventSystems.EventSystem>();
            try { SceneBuilder?.Invoke(name); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject root in roots.ToArray())
                foreach (GameObject go in Tree(root, false)) yield return go;
        }
        internal static IEnumerable<GameObject> Tree(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !go.Live) yield break;
            yield return go;
            foreach (Transform c in go.tr.children.ToArray())
                foreach (GameObject g in Tree(c.go, includeInactive)) yield return g;
        }
        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in LiveObjects())
            {
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.comps.ToArray()) if (type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static Component Add(GameObject go, Type type)
        {
            if (!Object.Alive(go)) { Debug.LogError("AddComponent on a destroyed GameObject"); return null; }
            if (type == typeof(RectTransform)) return go.transform;   // every transform is a RectTransform: Unity swaps the Transform for it
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || typeof(Transform).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: cannot add " + type.Name + " to " + go.name);
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && go.Existing(t) == null) Add(go, t);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.comps.Add(c);
            var mb = c as MonoBehaviour;
            if (go.placeholderDepth >= 0 && (Scripts.IsGameType(type) || type == typeof(UI.ScrollRect))) Placeholders.Fill(c, go.placeholderDepth);
            if (mb != null && go.Live) Awake(mb);
            return c;
        }

        internal static void Awake(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            behaviours.Add(mb);
            // No OnEnable follows Awake here, unlike Unity, which sends OnEnable to an enabled
            // behaviour right after its Awake.
            Call(mb, "Awake");
        }
        internal static void Activated(GameObject go)
        {
            if (!go.Live) return;
            foreach (Component c in go.comps.ToArray())
                if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed && go.Live) Awake(mb);
            foreach (Transform t in go.tr.children.ToArray()) Activated(t.go);
        }

        internal static object Call(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMethod(mb.GetType(), message, false);
            if (m == null || m.GetParameters().Length != 0) return null;
            try { return m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e) { Debug.LogException(e); return null; }
        }

        static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            string key = type.AssemblyQualifiedName + ":" + name + ":" + withArg;
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            var candidates = new List<MethodInfo>();
            for (Type t = type; t != null; t = t.BaseType)
                candidates.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1));
            found = candidates.FirstOrDefault(m => m.GetParameters().Length == (withArg ? 1 : 0)) ?? candidates.FirstOrDefault();
            return methods[key] = found;
        }

        internal static void Send(GameObject go, string name, object arg, bool hasArg, bool requireReceiver)
        {
            bool received = false;
            if (Object.Alive(go) && go.activeInHierarchy)
            {
                foreach (Component c in go.comps.ToArray())
                {
                    MethodInfo m = FindMethod(c.GetType(), name, hasArg);
                    if (m == null || c.destroyed) continue;
                    received = true;
                    try
                    {
                        ParameterInfo[] ps = m.GetParameters();
                        object[] args = ps.Length == 0 ? null : new[] { ConvertArg(arg, ps[0].ParameterType) };
                        object result = m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
                        if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
                    }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
            if (!received && requireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        static object ConvertArg(object arg, Type type)
        {
            if (arg == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(arg)) return arg;
            if (type.IsEnum) return Enum.ToObject(type, Convert.ToInt64(arg));
            if (type == typeof(string)) return arg.ToString();
            if (arg is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                return Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
            return arg;
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (Object.Alive(obj)) pendingDestroy.Add(new KeyValuePair<Object, double>(obj, now + Math.Max(0f, t)));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            GameObject owner = obj as GameObject ?? (obj as Component)?.go;
            if (owner != null && owner.tr.root.go.asset) { Debug.LogError("Destroying assets is not permitted: " + obj.name); return; }
            if (obj is GameObject go)
            {
                List<GameObject> all = Tree(go, true).ToList();
                foreach (GameObject g in all)
                    foreach (Component c in g.comps.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
                if (go.destroyed) return;
                go.tr.Detach();
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.comps) c.destroyed = true;
                    g.destroyed = true;
                }
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
                comp.go.comps.Remove(comp);
                comp.destroyed = true;
            }
            else obj.destroyed = true;
        }
    }
}
