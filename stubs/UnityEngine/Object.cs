// Stand-in for Unity's Object, GameObject, Component, Behaviour, Transform and RectTransform (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal int id = ++lastId;
        [NonSerialized] string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !Alive(this); }
        public override int GetHashCode() { return id; }
        internal Object ShallowCopy() { var o = (Object)MemberwiseClone(); o.id = ++lastId; return o; }

        internal static bool Alive(Object o) { return (object)o != null && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool la = Alive(a), lb = Alive(b);
            return la && lb ? ReferenceEquals(a, b) : la == lb;
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return Alive(o); }

        public static void Destroy(Object obj) { EngineHost.ScheduleDestroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { EngineHost.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }
        public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, position, rotation); }
        public static T FindObjectOfType<T>() where T : Object { return (T)EngineHost.FindObjects(typeof(T)).FirstOrDefault(); }
        public static Object FindObjectOfType(Type type) { return EngineHost.FindObjects(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return EngineHost.FindObjects(typeof(T)).Cast<T>().ToArray(); }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> comps = new List<Component>();
        [NonSerialized] internal readonly Transform tr;
        [NonSerialized] internal bool asset, keepOnLoad, active = true;
        [NonSerialized] internal int placeholderDepth = -1;

        public GameObject() : this("New Game Object", false) { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            this.asset = asset;
            tr = new RectTransform { go = this };
            comps.Add(tr);
            if (!asset) EngineHost.roots.Add(this);
        }

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (tr.parentTr == null || tr.parentTr.go.activeInHierarchy); } }
        internal bool Live
        {
            get
            {
                Transform t = tr;
                for (; ; t = t.parentTr)
                {
                    if (!t.go.active) return false;
                    if (t.parentTr == null) return !t.go.asset && !t.go.destroyed;
                }
            }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = Live;
            active = value;
            if (!was && Live) EngineHost.Activated(this);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            Component c = Existing(type);
            return c == null && placeholderDepth >= 0 ? Placeholders.AddMissing(this, type) : c;
        }
        internal Component Existing(Type type)
        {
            foreach (Component c in comps) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() { return comps.OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool all, List<T> list)
        {
            if (!all && !go.activeInHierarchy) return;
            list.AddRange(go.comps.OfType<T>());
            foreach (Transform c in go.tr.children.ToArray()) Collect(c.go, all, list);
        }
        public T AddComponent<T>() where T : Component { return (T)EngineHost.Add(this, typeof(T)); }
        public Component AddComponent(Type type) { return EngineHost.Add(this, type); }

        public void SendMessage(string methodName) { EngineHost.Send(this, methodName, null, false, true); }
        public void SendMessage(string methodName, object value) { EngineHost.Send(this, methodName, value, true, true); }

        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (!name.Contains('/')) return EngineHost.LiveObjects().FirstOrDefault(g => g.name == name);
            string[] segs = name.Trim('/').Split('/');
            string rest = string.Join("/", segs.Skip(1));
            IEnumerable<GameObject> starts = name.StartsWith("/") ? EngineHost.roots.Where(g => g.Live) : EngineHost.LiveObjects();
            foreach (GameObject g in starts.Where(g => g.name == segs[0]).ToList())
            {
                Transform t = rest.Length == 0 ? g.tr : g.tr.Find(rest, false);
                if (t != null && t.go.activeInHierarchy) return t.go;
            }
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag) { return EngineHost.LiveObjects().FirstOrDefault(g => g.tag == tag); }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go?.tr; } }
        public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName) { go.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }

        public Animation animation { get { return go.animation; } }
        public AudioSource audio { get { return go.audio; } }
        public Camera camera { get { return go.camera; } }
        public Renderer renderer { get { return go.renderer; } }
        public ParticleSystem particleSystem { get { return go.particleSystem; } }
        public ParticleEmitter particleEmitter { get { return go.particleEmitter; } }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentTr;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        Vector3 pos, scale = Vector3.one;
        Quaternion rot = Quaternion.identity;

        public Vector3 localPosition { get { return pos; } set { pos = value; } }
        public Quaternion localRotation { get { return rot; } set { rot = value; } }
        public Vector3 localScale { get { return scale; } set { scale = value; } }
        public Vector3 localEulerAngles { get { return rot.eulerAngles; } set { rot = Quaternion.Euler(value); } }
        public Vector3 position
        {
            get { return parentTr == null ? pos : parentTr.TransformPoint(pos); }
            set { pos = parentTr == null ? value : parentTr.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentTr == null ? rot : parentTr.rotation * rot; }
            set { rot = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return parentTr == null ? scale : Vector3.Scale(parentTr.lossyScale, scale); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = pos + rot * Vector3.Scale(scale, p);
            return parentTr == null ? q : parentTr.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = Quaternion.Inverse(rot) * ((parentTr == null ? p : parentTr.InverseTransformPoint(p)) - pos);
            return new Vector3(Div(q.x, scale.x), Div(q.y, scale.y), Div(q.z, scale.z));
        }
        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
        public void Rotate(Vector3 axis, float angle) { rot = rot * Quaternion.AngleAxis(angle, axis); }

        public Transform parent { get { return parentTr; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.parentTr != null) t = t.parentTr; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index)
        {
            // On a placeholder a missing index makes the blank children, as Find does for a missing path.
            while (index >= children.Count && go.placeholderDepth >= 0) Placeholders.Make(go.name + " (" + children.Count + ")", this, go.placeholderDepth + 1);
            return children[index];
        }
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentTr) if (t == p) return true; return false; }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentTr)) return;
            if (p != null && p.IsChildOf(this)) { Debug.LogError("Cannot make " + name + " a child of its own descendant"); return; }
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool wasLive = go.Live;
            Detach();
            parentTr = p;
            if (p != null) p.children.Add(this);
            else if (!go.asset) EngineHost.roots.Add(go);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                scale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            if (!wasLive && go.Live) EngineHost.Activated(go);
        }
        internal void Detach()
        {
            if (parentTr != null) parentTr.children.Remove(this);
            else EngineHost.roots.Remove(go);
            parentTr = null;
        }

        IList Siblings { get { return parentTr != null ? (IList)parentTr.children : EngineHost.roots; } }
        object Self { get { return parentTr != null ? (object)this : go; } }
        public int GetSiblingIndex() { return Siblings.IndexOf(Self); }
        public void SetSiblingIndex(int index)
        {
            IList s = Siblings;
            s.Remove(Self);
            s.Insert(Math.Max(0, Math.Min(index, s.Count)), Self);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public Transform Find(string name) { return Find(name, true); }
        public Transform FindChild(string name) { return Find(name, true); }
        internal Transform Find(string path, bool create)
        {
            Transform cur = this;
            foreach (string seg in path.Split('/'))
            {
                if (seg.Length == 0) continue;
                Transform next = cur.children.FirstOrDefault(c => c.go.name == seg);
                if (next == null)
                {
                    if (!create || cur.go.placeholderDepth < 0) return null;
                    next = Placeholders.Make(seg, cur, cur.go.placeholderDepth + 1).tr;
                }
                cur = next;
            }
            return cur;
        }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta;
                if (parentTr is RectTransform p && anchorMin != anchorMax)
                {
                    Rect pr = p.rect;
                    size += new Vector2(pr.width * (anchorMax.x - anchorMin.x), pr.height * (anchorMax.y - anchorMin.y));
                }
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
    }
}
