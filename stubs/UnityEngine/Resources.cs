// Stand-in for Unity's Resources, Instantiate, assets (TextAsset, Sprite, Texture, Material) and the placeholders for missing scenes and art (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static Dictionary<string, string> files;

        internal static void ClearCache() { cache.Clear(); files = null; }

        static Dictionary<string, string> Files
        {
            get
            {
                if (files != null) return files;
                files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                string root = Path.Combine(AppContext.BaseDirectory, "Resources");
                if (!Directory.Exists(root)) return files;
                foreach (string f in Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                    string rel = Path.GetRelativePath(root, f).Replace('\\', '/');
                    string key = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                    if (!files.ContainsKey(key)) files[key] = f;
                }
                return files;
            }
        }

        static Object Cached(string key, Func<Object> make)
        {
            key = key.ToLowerInvariant();
            if (!cache.TryGetValue(key, out Object o)) cache[key] = o = make();
            return o;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        /// <summary>
        /// A path with no file still yields an object in this stub, where Unity returns null: a
        /// placeholder prefab for Object, GameObject or component types, or a blank asset for other
        /// concrete types.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            path = (path ?? "").Replace('\\', '/').Trim('/');
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Files.TryGetValue(path, out string file);
            // A file of any extension comes back as a TextAsset whenever the requested type allows
            // one, whereas Unity imports only text formats as TextAssets and images as textures.
            if (file != null && type.IsAssignableFrom(typeof(TextAsset)))
                return Cached("text:" + path, () => new TextAsset(File.ReadAllBytes(file)) { name = name });
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var prefab = (GameObject)Cached("prefab:" + path, () => MakePrefab(name, path));
                // A component type comes from the placeholder prefab's GetComponent, which adds
                // the component when it is missing, while Unity gives null for a prefab that lacks
                // it.
                return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : prefab;
            }
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
            // Other types give blank objects named after the path's last segment, with no image
            // data decoded as Unity would. Textures take their size from a PNG header or else 8 by
            // 8, and sprites cover the whole texture.
            return Cached(type.FullName + ":" + path, () => Placeholders.Asset(type, name, file == null ? null : File.ReadAllBytes(file)));
        }

        /// <summary>
        /// For GameObject this returns one placeholder prefab per game script type found, whatever
        /// the folder holds, while Unity returns the assets under the folder. Only types a
        /// TextAsset can be assigned to read real files, and other types give an empty array.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            path = (path ?? "").Replace('\\', '/').Trim('/');
            var result = new List<T>();
            if (typeof(T) == typeof(GameObject))
                foreach (Type s in Scripts.All) result.Add((T)Load(path.Length == 0 ? s.Name : path + "/" + s.Name, typeof(GameObject)));
            else if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
                foreach (string key in Files.Keys.Where(k => path.Length == 0 || k.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase)).ToList())
                    result.Add((T)Load(key, typeof(T)));
            return result.ToArray();
        }

        /// <summary>
        /// Nothing is unloaded in this stub, and the returned operation reports itself as already
        /// done.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        static GameObject MakePrefab(string name, string path)
        {
            GameObject go = Placeholders.Make(name, null, 0, true);
            Type script = Scripts.Find(name);
            if (script != null) EngineHost.Add(go, script);
            EngineHost.PrefabBuilder?.Invoke(path, go);
            return go;
        }
    }

    public class TextAsset : Object
    {
        internal readonly byte[] data = new byte[0];
        internal TextAsset() { }
        internal TextAsset(byte[] data) { this.data = data; }
        public byte[] bytes { get { return data; } }
        public string text { get { return new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF'); } }
        public override string ToString() { return text; }
    }

    public class Texture : Object
    {
        internal Texture() { }
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        internal Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        internal Sprite() { }
        public Rect rect { get; private set; }
        public Texture2D texture { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        }
        internal static Sprite Blank(string name, Texture2D texture)
        {
            return new Sprite { name = name, texture = texture, rect = new Rect(0f, 0f, texture.width, texture.height), pivot = new Vector2(0.5f, 0.5f) };
        }
    }

    public class Material : Object
    {
        [NonSerialized] Dictionary<string, object> props = new Dictionary<string, object>();
        internal Material() { }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
            renderQueue = source.renderQueue;
            props = new Dictionary<string, object>(source.props);
        }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public int renderQueue { get; set; } = 2000;
        public void SetFloat(string property, float value) { props[property] = value; }
        public void SetTexture(string property, Texture value) { props[property] = value; }
    }

    internal static class Scripts
    {
        static Dictionary<string, Type> byName;
        static List<Type> all;
        static List<Assembly> builtFor;
        static int builtCount;

        static Scripts() { AppDomain.CurrentDomain.AssemblyLoad += (s, e) => byName = null; }

        static bool Excluded(Assembly a) { string n = a.GetName().Name; return n == "UnityEngine" || n == "Plugins"; }
        internal static bool IsGameType(Type t)
        {
            return EngineHost.GameAssemblies != null ? EngineHost.GameAssemblies.Contains(t.Assembly) : !Excluded(t.Assembly);
        }
        internal static Type Find(string name) { Build(); return byName.TryGetValue(name.ToLowerInvariant(), out Type t) ? t : null; }
        internal static List<Type> All { get { Build(); return all; } }

        static void Build()
        {
            List<Assembly> only = EngineHost.GameAssemblies;
            if (byName != null && builtFor == only && builtCount == (only?.Count ?? 0)) return;
            IEnumerable<Assembly> assemblies = only ?? AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && !Excluded(a) && a.GetReferencedAssemblies().Any(r => r.Name == "UnityEngine"));
            var map = new Dictionary<string, Type>();
            foreach (Assembly a in assemblies.ToList())
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type t in types)
                    if (t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && typeof(MonoBehaviour).IsAssignableFrom(t) && !map.ContainsKey(t.Name.ToLowerInvariant()))
                        map[t.Name.ToLowerInvariant()] = t;
            }
            all = map.Values.OrderBy(t => t.Name, StringComparer.Ordinal).ToList();
            builtFor = only;
            builtCount = only?.Count ?? 0;
            byName = map;
        }
    }

    internal static class Reflect
    {
        static readonly Dictionary<Type, FieldInfo[]> gameFields = new Dictionary<Type, FieldInfo[]>(), allFields = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static FieldInfo[] Fields(Type type, bool gameOnly)
        {
            Dictionary<Type, FieldInfo[]> cache = gameOnly ? gameFields : allFields;
            if (cache.TryGetValue(type, out FieldInfo[] found)) return found;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                if (gameOnly && t.Assembly == engine && t != typeof(UI.ScrollRect)) break;
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(Serialized));
            }
            return cache[type] = list.ToArray();
        }
        static bool Serialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.DeclaringType.Assembly == engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }
        internal static bool IsPlainSerializable(Type t)
        {
            if (!t.IsClass || t.IsAbstract || !t.IsDefined(typeof(SerializableAttribute), false) || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
            string n = t.Assembly.GetName().Name;
            return !(n.StartsWith("System") || n.StartsWith("Microsoft") || n.StartsWith("Newtonsoft") || n == "mscorlib" || n == "netstandard");
        }
        internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
        internal static object Create(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }
    }

    internal static class Placeholders
    {
        const int MaxDepth = 4, Count = 10, Clips = 64;   // a sound table (AudioClip[]) is indexed by an enum of sounds

        internal static GameObject Make(string name, Transform parent, int depth)
        {
            return Make(name, parent, depth, parent != null && parent.root.go.asset);
        }
        internal static GameObject Make(string name, Transform parent, int depth, bool asset)
        {
            var go = new GameObject(name, asset) { placeholderDepth = depth };
            if (parent != null) go.tr.SetParent(parent, false);
            return go;
        }

        internal static Object Asset(Type type, string name, byte[] bytes)
        {
            if (type.IsAbstract) return null;
            if (type == typeof(Sprite))
            {
                var tex = (Texture2D)Asset(typeof(Texture2D), name, bytes);
                return Sprite.Blank(name, tex);
            }
            var o = (Object)Reflect.Create(type);
            o.name = name;
            if (o is Texture t && !SizeFromPng(t, bytes)) t.width = t.height = 8;
            return o;
        }

        internal static bool SizeFromPng(Texture t, byte[] b)
        {
            if (b == null || b.Length < 24 || b[0] != 0x89 || b[1] != 'P' || b[2] != 'N' || b[3] != 'G') return false;
            t.width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
            t.height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
            return true;
        }

        static Type Concrete(Type t)
        {
            if (!typeof(Component).IsAssignableFrom(t) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
            if (t.IsAbstract) return typeof(UI.Graphic).IsAssignableFrom(t) ? typeof(UI.Image) : null;
            return t;
        }

        internal static Component AddMissing(GameObject go, Type type)
        {
            Type ct = Concrete(type);
            return ct == null ? null : typeof(Transform).IsAssignableFrom(ct) ? go.tr : EngineHost.Add(go, ct);
        }

        internal static void Fill(Component c, int depth) { FillFields(c, c.GetType(), c.go, depth, 0); }

        static void FillFields(object target, Type type, GameObject owner, int depth, int nesting)
        {
            foreach (FieldInfo f in Reflect.Fields(type, true))
            {
                object v = f.GetValue(target);
                if (v == null)
                {
                    object made = Make(f.FieldType, f.Name, owner, depth, nesting);
                    if (made != null) f.SetValue(target, made);
                }
                else if (v is IList list && (f.FieldType.IsArray || Reflect.IsList(f.FieldType)))
                    FillList(list, ElementType(f.FieldType), f.Name, owner, depth, nesting);
            }
        }

        /// <summary>A field typed as a game base class holds the one game subclass whose name has each word of the field's name (_itemTblView: PRItemsTblView).</summary>
        static Type Subclass(Type t, string name)
        {
            if (!Scripts.IsGameType(t)) return null;
            string[] words = Regex.Split(name.TrimStart('_'), "(?<=[a-z0-9])(?=[A-Z])");
            Type[] found = Scripts.All.Where(s => s != t && t.IsAssignableFrom(s) && words.All(w => s.Name.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0)).ToArray();
            return found.Length == 1 ? found[0] : null;
        }

        static Type ElementType(Type t) { return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0]; }

        static bool Fillable(Type t)
        {
            return t == typeof(string) || t.IsPrimitive || t.IsEnum || typeof(Object).IsAssignableFrom(t) || Reflect.IsPlainSerializable(t);
        }

        static object Make(Type t, string name, GameObject owner, int depth, int nesting)
        {
            if (t == typeof(string)) return "";
            if (t == typeof(GameObject))
            {
                if (depth >= MaxDepth) return null;
                GameObject child = Make(name, owner.tr, depth + 1);
                Type script = Scripts.Find(name.TrimStart('_'));
                if (script != null) EngineHost.Add(child, script);
                return child;
            }
            if (typeof(Component).IsAssignableFrom(t))
            {
                Type ct = Concrete(Subclass(t, name) ?? t);
                if (ct == null || depth >= MaxDepth) return null;
                return AddMissing(Make(name, owner.tr, depth + 1), ct);
            }
            if (typeof(Object).IsAssignableFrom(t)) return null;
            if ((t.IsArray && t.GetArrayRank() == 1 || Reflect.IsList(t)) && Fillable(ElementType(t)))
            {
                Type et = ElementType(t);
                IList list;
                if (t.IsArray) list = Array.CreateInstance(et, et == typeof(AudioClip) ? Clips : Count);
                else
                {
                    list = (IList)Activator.CreateInstance(t);
                    for (int i = 0; i < Count; i++) list.Add(et.IsValueType ? Activator.CreateInstance(et) : null);
                }
                FillList(list, et, name, owner, depth, nesting);
                return list;
            }
            if (Reflect.IsPlainSerializable(t) && nesting < MaxDepth)
            {
                object o = Reflect.Create(t);
                if (Scripts.IsGameType(t)) FillFields(o, t, owner, depth, nesting + 1);
                return o;
            }
            return null;
        }

        static void FillList(IList list, Type et, string name, GameObject owner, int depth, int nesting)
        {
            bool asset = typeof(Object).IsAssignableFrom(et) && et != typeof(GameObject) && !typeof(Component).IsAssignableFrom(et);
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] != null) continue;
                string n = name + " (" + i + ")";
                object v = asset ? Asset(et, n, null) : Make(et, n, owner, depth, nesting);
                if (v != null) list[i] = v;
            }
        }
    }

    internal static class Cloner
    {
        static readonly object Skip = new object();

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                Object o = original is Material m ? new Material(m) : original.ShallowCopy();
                o.name = original.name + "(Clone)";
                return o;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CopyTree(src, null, map, pairs);
            copy.name = src.name + "(Clone)";
            foreach (var p in pairs) CopyFields(p.Key, p.Value, p.Key.GetType(), map, 0);
            if (position.HasValue) copy.tr.position = position.Value;
            if (rotation.HasValue) copy.tr.rotation = rotation.Value;
            EngineHost.Activated(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, active = src.active, placeholderDepth = src.placeholderDepth };
            map[src] = go;
            if (parent != null)
            {
                go.tr.Detach();
                go.tr.parentTr = parent;
                parent.children.Add(go.tr);
            }
            foreach (Component c in src.comps)
            {
                Component n = c is Transform ? go.tr : (Component)Reflect.Create(c.GetType());
                if (n != go.tr) { n.go = go; go.comps.Add(n); }
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform child in src.tr.children.ToArray()) CopyTree(child.go, go.tr, map, pairs);
            return go;
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int level)
        {
            foreach (FieldInfo f in Reflect.Fields(type, false))
            {
                object v = Map(f.GetValue(src), map, level);
                if (v != Skip) f.SetValue(dst, v);
            }
        }

        static object Map(object v, Dictionary<Object, Object> map, int level)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (level > 16) return Skip;
            if (v is Array a)
            {
                if (a.Rank != 1) return Skip;
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e = Map(a.GetValue(i), map, level + 1);
                    if (e == Skip) return Skip;
                    n.SetValue(e, i);
                }
                return n;
            }
            if (Reflect.IsList(t))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v)
                {
                    object e = Map(item, map, level + 1);
                    if (e == Skip) return Skip;
                    n.Add(e);
                }
                return n;
            }
            if (Reflect.IsPlainSerializable(t))
            {
                object n = Reflect.Create(t);
                CopyFields(v, n, t, map, level + 1);
                return n;
            }
            return Skip;
        }
    }
}
