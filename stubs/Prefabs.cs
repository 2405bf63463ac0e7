// Stand-in for Unity's serializer: Instantiate's copy of an object tree, the serializer's non-null
// fields, and the reading of prefab and scene files (Assets/Resources/*.json) that Unity would hold
// as assets. Plain code, not Unity's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Prefabs
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized]; a stand-in's own state too.</summary>
        internal static IEnumerable<FieldInfo> Serialized(Type t)
        {
            for (Type k = t; k != null && k != typeof(Object); k = k.BaseType)
                foreach (FieldInfo f in k.GetFields(All | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && !f.Name.Contains('<')
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || k.Assembly == typeof(Object).Assembly))
                        yield return f;
        }

        static bool SerializableClass(Type t) =>
            t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray
            && !typeof(IEnumerable).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(t);

        /// <summary>Unity's serializer leaves no serialized list, array or serializable class null.</summary>
        internal static void FillSerialized(object o)
        {
            if (o.GetType().Assembly == typeof(Object).Assembly) return;
            foreach (FieldInfo f in Serialized(o.GetType()))
            {
                if (f.GetValue(o) != null) continue;
                Type t = f.FieldType;
                if (t.IsArray && t.GetArrayRank() == 1) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(t));
                else if (SerializableClass(t)) { object v = Activator.CreateInstance(t); FillSerialized(v); f.SetValue(o, v); }
            }
        }

        internal static Object Copy(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            // Only a GameObject or a Component can be copied here; any other Object fails this
            // cast with an InvalidCastException. Unity's Instantiate also clones other Objects
            // such as ScriptableObjects.
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>();
            GameObject copy = CopyTree(src, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            copy.name = src.name + "(Clone)";
            if (src.transform.parent != null) { copy.transform.localPosition = src.transform.position; copy.transform.localRotation = src.transform.rotation; }
            if (parent != null) copy.transform.SetParent(parent, false);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            World.WakeTree(copy);
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            bool was = World.BuildingAsset;
            World.BuildingAsset = false;
            GameObject g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            World.BuildingAsset = was;
            if (src.transform is RectTransform) g.UseRectTransformFor(typeof(RectTransform));
            g.activeSelfValue = src.activeSelfValue;
            map[src] = g;
            foreach (Component c in src.components.Where(c => !c.destroyed))
            {
                Component n;
                if (c is Transform) n = g.transform;
                else
                {
                    n = (Component)Activator.CreateInstance(c.GetType());
                    n.gameObject = g;
                    g.components.Add(n);
                }
                map[c] = n;
            }
            foreach (Transform child in src.transform.children.Where(c => !c.destroyed))
                CopyTree(child.gameObject, map).transform.SetParent(g.transform, false);
            return g;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Serialized(from.GetType()))
                f.SetValue(to, Clone(f.GetValue(from), map, f.FieldType));
            if (from is Behaviour b) ((Behaviour)to).enabledRaw = b.enabled;
            FillSerialized(to);
        }

        static object Clone(object v, Dictionary<object, object> map, Type type)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            if (v is Array a && a.Rank == 1)
            {
                Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Clone(a.GetValue(i), map, null), i);
                return n;
            }
            Type t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) n.Add(Clone(e, map, null));
                return n;
            }
            if (SerializableClass(t))
            {
                object n = Activator.CreateInstance(t);
                foreach (FieldInfo f in Serialized(t)) f.SetValue(n, Clone(f.GetValue(v), map, f.FieldType));
                return n;
            }
            // Any other value is returned as it is. So a field of a type Unity does not serialize,
            // such as a Dictionary or a class without [Serializable], ends up sharing the source's
            // instance. Unity leaves such a field in the copy at its own initial value.
            return v;
        }

        // ---- files: prefabs under Assets/Resources, scenes in a folder the host names ----

        static string resourcesRoot;
        /// <summary>The folder that holds Resources/ and StreamingAssets/ (Unity's Assets folder).</summary>
        internal static string AssetsRoot
        {
            get
            {
                if (resourcesRoot != null) return resourcesRoot;
                for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Resources")))
                        return resourcesRoot = Path.Combine(d.FullName, "Assets");
                return resourcesRoot = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
            }
        }

        static readonly Dictionary<string, GameObject> assets = new Dictionary<string, GameObject>();

        internal static GameObject LoadAsset(string path)
        {
            if (assets.TryGetValue(path, out GameObject g)) return g;
            string file = Path.Combine(AssetsRoot, "Resources", path + ".json");
            if (!File.Exists(file)) { assets[path] = null; return null; }
            bool was = World.BuildingAsset;
            World.BuildingAsset = true;
            try
            {
                using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
                var fields = new List<Action>();
                g = Build(doc.RootElement, fields);
                assets[path] = g;
                foreach (Action a in fields) a();
                return g;
            }
            finally { World.BuildingAsset = was; }
        }

        /// <summary>Builds the objects of a scene file into the world and wakes them; false when there is no such file.</summary>
        internal static bool LoadScene(string folder, string name)
        {
            string file = folder == null ? null : Path.Combine(folder, name + ".json");
            if (file == null || !File.Exists(file)) return false;
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            var fields = new List<Action>();
            JsonElement list = doc.RootElement.ValueKind == JsonValueKind.Array ? doc.RootElement : doc.RootElement.GetProperty("objects");
            var roots = list.EnumerateArray().Select(e => Build(e, fields)).ToList();
            foreach (Action a in fields) a();
            foreach (GameObject r in roots) World.WakeTree(r);
            return true;
        }

        static GameObject Build(JsonElement e, List<Action> fields)
        {
            GameObject g;
            if (e.TryGetProperty("prefab", out JsonElement p))
            {
                GameObject asset = LoadAsset(p.GetString()) ?? throw new FileNotFoundException("no prefab " + p.GetString());
                bool was = World.BuildingAsset;
                World.BuildingAsset = false;
                var map = new Dictionary<object, object>();
                g = CopyTree(asset, map);
                World.BuildingAsset = was;
                if (was) { g.isAsset = true; foreach (object o in map.Values) if (o is GameObject x && x != g) { x.isAsset = true; World.Objects.Remove(x); } World.Objects.Remove(g); }
                foreach (var pair in map.ToList()) if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            }
            else g = new GameObject("GameObject");
            if (e.TryGetProperty("name", out JsonElement n)) g.name = n.GetString();
            if (e.TryGetProperty("tag", out JsonElement t)) g.tag = t.GetString();
            if (e.TryGetProperty("layer", out JsonElement l)) g.layer = l.ValueKind == JsonValueKind.String ? LayerMask.NameToLayer(l.GetString()) : l.GetInt32();
            if (e.TryGetProperty("active", out JsonElement a)) g.activeSelfValue = a.GetBoolean();
            if (e.TryGetProperty("position", out JsonElement pos)) g.transform.localPosition = (Vector3)Convert(pos, typeof(Vector3), null, null);
            if (e.TryGetProperty("rotation", out JsonElement rot)) g.transform.localRotation = Quaternion.Euler((Vector3)Convert(rot, typeof(Vector3), null, null));
            if (e.TryGetProperty("scale", out JsonElement sc)) g.transform.localScale = (Vector3)Convert(sc, typeof(Vector3), null, null);
            if (e.TryGetProperty("children", out JsonElement ch))
                foreach (JsonElement c in ch.EnumerateArray())
                {
                    GameObject child = Build(c, fields);
                    child.transform.SetParent(g.transform, false);
                }
            if (e.TryGetProperty("components", out JsonElement comps))
                foreach (JsonElement c in comps.EnumerateArray())
                {
                    string typeName = c.GetProperty("type").GetString();
                    Type type = FindType(typeName) ?? throw new TypeLoadException("no component type " + typeName);
                    g.UseRectTransformFor(type);
                    Component comp = g.GetComponent(type);
                    if (comp == null || comp.GetType() != type) comp = type == typeof(Transform) || type == typeof(RectTransform) ? g.transform : AddRaw(g, type);
                    JsonElement fieldsOf = c.Clone();
                    GameObject owner = g;
                    fields.Add(() => SetFields(comp, fieldsOf, owner));
                }
            return g;
        }

        static Component AddRaw(GameObject g, Type t)
        {
            Component c = (Component)Activator.CreateInstance(t);
            c.gameObject = g;
            FillSerialized(c);
            g.components.Add(c);
            return c;
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        /// <summary>A component type by name, from the loaded assemblies and the game's script assembly (Unity's "Assembly-CSharp").</summary>
        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type t)) return t;
            try { AppDomain.CurrentDomain.Load("Assembly-CSharp"); } catch (System.IO.FileNotFoundException) { }
            t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return Type.EmptyTypes; } })
                .FirstOrDefault(x => (x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x));
            return types[name] = t;
        }

        static void SetFields(Component comp, JsonElement e, GameObject owner)
        {
            foreach (JsonProperty p in e.EnumerateObject())
            {
                if (p.Name == "type") continue;
                if (p.Name == "enabled" && comp is Behaviour b) { b.enabledRaw = p.Value.GetBoolean(); continue; }
                Type k = comp.GetType();
                FieldInfo f = null;
                for (Type x = k; x != null && f == null; x = x.BaseType) f = x.GetField(p.Name, All | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(comp, Convert(p.Value, f.FieldType, owner, comp)); continue; }
                PropertyInfo pi = k.GetProperty(p.Name, All);
                // A name that matches neither a field nor a property throws here. Unity's
                // deserializer silently drops data for fields it cannot find.
                if (pi == null) throw new MissingFieldException(k.Name, p.Name);
                pi.SetValue(comp, Convert(p.Value, pi.PropertyType, owner, comp));
            }
        }

        /// <summary>Turns a JSON value into a field's value: numbers, strings, enums, vectors, colours,
        /// "#path[:Type]" references inside the file and "@Resources/path[:Type]" references to other prefabs (a blank one for a Sprite).</summary>
        static object Convert(JsonElement v, Type t, GameObject owner, Component comp)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (t == typeof(string)) return v.GetString();
            if (t == typeof(bool)) return v.GetBoolean();
            if (t == typeof(int)) return v.GetInt32();
            if (t == typeof(float)) return v.GetSingle();
            if (t == typeof(double)) return v.GetDouble();
            if (t == typeof(byte)) return v.GetByte();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt32());
            if (t == typeof(Vector3) || t == typeof(Vector2) || t == typeof(Color) || t == typeof(Quaternion))
            {
                float[] n = v.EnumerateArray().Select(x => x.GetSingle()).ToArray();
                float at(int i, float d) => i < n.Length ? n[i] : d;
                if (t == typeof(Vector3)) return new Vector3(at(0, 0), at(1, 0), at(2, 0));
                if (t == typeof(Vector2)) return new Vector2(at(0, 0), at(1, 0));
                if (t == typeof(Quaternion)) return Quaternion.Euler(at(0, 0), at(1, 0), at(2, 0));
                return new Color(at(0, 0), at(1, 0), at(2, 0), at(3, 1));
            }
            if (typeof(Object).IsAssignableFrom(t) && v.ValueKind == JsonValueKind.String) return Reference(v.GetString(), t, owner);
            if (t.IsArray)
            {
                var items = v.EnumerateArray().Select(x => Convert(x, t.GetElementType(), owner, comp)).ToArray();
                Array a = Array.CreateInstance(t.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList l = (IList)Activator.CreateInstance(t);
                foreach (JsonElement x in v.EnumerateArray()) l.Add(Convert(x, t.GetGenericArguments()[0], owner, comp));
                return l;
            }
            if (v.ValueKind == JsonValueKind.Object)
            {
                object o = Activator.CreateInstance(t);
                foreach (JsonProperty p in v.EnumerateObject())
                {
                    FieldInfo f = t.GetField(p.Name, All) ?? throw new MissingFieldException(t.Name, p.Name);
                    f.SetValue(o, Convert(p.Value, f.FieldType, owner, comp));
                }
                return o;
            }
            throw new FormatException("cannot read " + v + " as " + t.Name);
        }

        static Object Reference(string s, Type t, GameObject owner)
        {
            string typeName = null;
            int colon = s.LastIndexOf(':');
            if (colon > 0) { typeName = s.Substring(colon + 1); s = s.Substring(0, colon); }
            GameObject g;
            if (s.StartsWith("@") && (t == typeof(Sprite) || t == typeof(Texture2D))) return Resources.Load(s.Substring(1), t);
            if (s.StartsWith("@")) g = LoadAsset(s.Substring(1)) ?? throw new FileNotFoundException("no prefab " + s);
            else if (s.StartsWith("#"))
            {
                string path = s.Substring(1).Trim('/');
                Transform root = owner.transform.root;
                if (path.Length == 0) g = root.gameObject;
                else if (root.gameObject.isAsset) g = root.Find(path)?.gameObject;
                else
                {
                    string[] parts = path.Split('/', 2);
                    GameObject top = World.Objects.FirstOrDefault(x => x.transform.parent == null && x.name == parts[0]);
                    g = parts.Length == 1 ? top : top?.transform.Find(parts[1])?.gameObject;
                }
                if (g == null) throw new KeyNotFoundException("no object " + s + " from " + owner.name);
            }
            else throw new FormatException("a reference starts with # or @: " + s);
            if (typeName == null && (t == typeof(GameObject) || t == typeof(Object))) return g;
            Type want = typeName != null ? FindType(typeName) : t;
            return g.GetComponent(want) ?? throw new KeyNotFoundException("no " + want.Name + " on " + s);
        }
    }
}
