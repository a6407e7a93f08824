// Stand-in for the Unity engine's Resources and JsonUtility. A prefab or data asset is a JSON file
// Resources/<path>.json (see the README); art has no files and loads as a blank placeholder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine.Events;

namespace UnityEngine
{
    public sealed class Resources
    {
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();
        static readonly Type[] sArt = { typeof(Sprite), typeof(Texture), typeof(Cubemap), typeof(Material), typeof(Shader), typeof(Mesh), typeof(AudioClip), typeof(Font) };

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = LoadAsset(path);
            // When no JSON file matches and the requested type may be an art type, a blank
            // placeholder named after the last path part is created and cached, with Texture made
            // as Texture2D. Unity gives null for a missing asset instead.
            if (asset == null && sArt.Any(a => systemTypeInstance.IsAssignableFrom(a) && systemTypeInstance != typeof(Object) || a.IsAssignableFrom(systemTypeInstance)))
            {
                Type t = systemTypeInstance == typeof(Texture) ? typeof(Texture2D) : systemTypeInstance;
                asset = (Object)Activator.CreateInstance(t, true);
                asset.name = Path.GetFileName(path);
                sCache[path] = asset;
            }
            return As(asset, systemTypeInstance);
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(root, path);
            if (!Directory.Exists(dir)) return new Object[0];
            // Only the .json files directly in the folder are read, in ordinal name order, whereas
            // Unity loads every asset in the folder.
            return Directory.GetFiles(dir, "*.json").OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal)
                .Select(f => As(LoadAsset(path.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(f)), systemTypeInstance))
                .Where(o => o != null).ToArray();
        }

        static Object As(Object asset, Type type)
        {
            if (asset == null || type.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        static Object LoadAsset(string path)
        {
            if (sCache.TryGetValue(path, out Object cached)) return cached;
            string file = Path.Combine(root, path + ".json");
            if (!File.Exists(file)) return null;
            Object asset = AssetLoader.Load(JsonNode.Parse(File.ReadAllText(file)).AsObject(), Path.GetFileName(path), file);
            sCache[path] = asset;
            return asset;
        }
    }

    internal static class AssetLoader
    {
        static Dictionary<string, Type> sTypes;

        internal static Type FindType(string name, string file)
        {
            if (sTypes == null || !sTypes.ContainsKey(name))
            {
                sTypes = new Dictionary<string, Type>();
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a == typeof(Object).Assembly ? 0 : 1))
                {
                    Type[] types;
                    try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (Type t in types) if (typeof(Object).IsAssignableFrom(t) && !t.IsGenericTypeDefinition) sTypes[t.Name] = t;
                }
            }
            if (sTypes.TryGetValue(name, out Type found)) return found;
            throw new Exception(file + ": no type " + name);
        }

        internal static Object Load(JsonObject json, string name, string file)
        {
            if (json.ContainsKey("type") && !json.ContainsKey("components"))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(FindType((string)json["type"], file));
                so.name = name;
                SetMembers(so, json, null, file, "type");
                return so;
            }
            List<(Component, JsonObject)> pending = new List<(Component, JsonObject)>();
            GameObject go = Build(json, name, pending, file);
            foreach ((Component c, JsonObject data) in pending) SetMembers(c, data, go, file, "type");
            return go;
        }

        static GameObject Build(JsonObject json, string name, List<(Component, JsonObject)> pending, string file)
        {
            GameObject go = new GameObject((string)json["name"] ?? name, false);
            foreach (var kv in json)
            {
                switch (kv.Key)
                {
                    case "name": break;
                    case "active": go.mActiveSelf = (bool)kv.Value; break;
                    case "tag": go.tag = (string)kv.Value; break;
                    case "layer":
                        go.layer = kv.Value.GetValueKind() == System.Text.Json.JsonValueKind.String ? LayerMask.NameToLayer((string)kv.Value) : (int)kv.Value;
                        break;
                    case "components":
                        foreach (JsonNode c in kv.Value.AsArray())
                            pending.Add((go.AddComponentInternal(FindType((string)c["type"], file)), c.AsObject()));
                        break;
                    case "children":
                        foreach (JsonNode c in kv.Value.AsArray())
                        {
                            GameObject child = Build(c.AsObject(), "GameObject", pending, file);
                            child.mTransform.mParent = go.mTransform;
                            go.mTransform.mChildren.Add(child.mTransform);
                        }
                        break;
                    default: throw new Exception(file + ": " + go.name + " has no key " + kv.Key);
                }
            }
            return go;
        }

        internal static bool IsStub(Type t) { return t.Assembly == typeof(Object).Assembly; }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return IsStub(f.DeclaringType) || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f) && IsSerializableType(f.FieldType)) yield return f;
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsValueType && IsStub(t)) return true;
            return !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
        }

        static void SetMembers(object target, JsonObject json, GameObject root, string file, string skip)
        {
            Type type = target.GetType();
            foreach (var kv in json)
            {
                if (kv.Key == skip) continue;
                FieldInfo f = SerializedFields(type).FirstOrDefault(x => x.Name == kv.Key);
                if (f != null) { f.SetValue(target, Convert(kv.Value, f.FieldType, root, file)); continue; }
                PropertyInfo p = IsStub(type) ? type.GetProperty(kv.Key, BindingFlags.Instance | BindingFlags.Public) : null;
                if (p == null || !p.CanWrite) throw new Exception(file + ": " + type.Name + " has no field " + kv.Key);
                p.SetValue(target, Convert(kv.Value, p.PropertyType, root, file));
            }
        }

        static Object Resolve(string reference, Type type, GameObject root, string file)
        {
            if (reference.StartsWith("@")) return Resources.Load(reference.Substring(1), type);
            if (!reference.StartsWith("#") || root == null) throw new Exception(file + ": bad reference " + reference);
            Transform t = reference.Length == 1 ? root.mTransform : root.mTransform.Find(reference.Substring(1));
            if (t == null) throw new Exception(file + ": no object " + reference);
            if (type == typeof(GameObject) || type == typeof(Object)) return t.gameObject;
            Object c = t.gameObject.GetComponent(type);
            if (c == null) throw new Exception(file + ": " + reference + " has no " + type.Name);
            return c;
        }

        internal static object Convert(JsonNode node, Type type, GameObject root, string file)
        {
            if (node == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type)) return Resolve((string)node, type, root, file);
            if (typeof(UnityEventBase).IsAssignableFrom(type))
            {
                UnityEventBase e = (UnityEventBase)Activator.CreateInstance(type, true);
                foreach (JsonNode call in node.AsArray())
                {
                    string s = (string)call;
                    int colon = s.IndexOf(':'), dot = s.IndexOf('.', colon), paren = s.IndexOf('(', dot);
                    string comp = s.Substring(colon + 1, dot - colon - 1);
                    Object target = Resolve(s.Substring(0, colon), comp == "GameObject" ? typeof(GameObject) : FindType(comp, file), root, file);
                    e.mPersistent.Add(new PersistentCall
                    {
                        mTarget = target,
                        mMethod = paren < 0 ? s.Substring(dot + 1) : s.Substring(dot + 1, paren - dot - 1),
                        mArgument = paren < 0 ? null : s.Substring(paren + 1, s.Length - paren - 2)
                    });
                }
                return e;
            }
            if (type.IsArray)
            {
                JsonArray a = node.AsArray();
                Array arr = Array.CreateInstance(type.GetElementType(), a.Count);
                for (int i = 0; i < a.Count; i++) arr.SetValue(Convert(a[i], type.GetElementType(), root, file), i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JsonNode n in node.AsArray()) list.Add(Convert(n, type.GetGenericArguments()[0], root, file));
                return list;
            }
            if (node is JsonArray v)
            {
                float[] f = v.Select(x => (float)x).ToArray();
                float At(int i, float d) { return i < f.Length ? f[i] : d; }
                if (type == typeof(Vector2)) return new Vector2(At(0, 0), At(1, 0));
                if (type == typeof(Vector3)) return new Vector3(At(0, 0), At(1, 0), At(2, 0));
                if (type == typeof(Vector4)) return new Vector4(At(0, 0), At(1, 0), At(2, 0), At(3, 0));
                if (type == typeof(Quaternion)) return Quaternion.Euler(At(0, 0), At(1, 0), At(2, 0));
                if (type == typeof(Color)) return new Color(At(0, 0), At(1, 0), At(2, 0), At(3, 1));
                if (type == typeof(Color32)) return new Color32((byte)At(0, 0), (byte)At(1, 0), (byte)At(2, 0), (byte)At(3, 255));
                if (type == typeof(Rect)) return new Rect(At(0, 0), At(1, 0), At(2, 0), At(3, 0));
                throw new Exception(file + ": an array is no " + type.Name);
            }
            if (node is JsonObject o)
            {
                object value = type.IsValueType ? Activator.CreateInstance(type) : Activator.CreateInstance(type, true);
                SetMembers(value, o, root, file, null);
                return value;
            }
            if (type.IsEnum || type == typeof(string) && node.GetValueKind() != System.Text.Json.JsonValueKind.String) return ConvertString(node.ToString(), type);
            return node.GetValue<object>() is System.Text.Json.JsonElement el ? ConvertString(el.ToString(), type) : System.Convert.ChangeType(node.GetValue<object>(), type);
        }

        internal static object ConvertString(string s, Type type)
        {
            if (type.IsEnum) return Enum.Parse(type, s);
            if (type == typeof(string)) return s;
            if (type == typeof(bool)) return bool.Parse(s.ToLowerInvariant());
            if (typeof(Object).IsAssignableFrom(type)) return Resources.Load(s.TrimStart('@'), type);
            return System.Convert.ChangeType(s, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    internal static class Cloner
    {
        internal static GameObject CloneTree(GameObject source, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Shell(source, map);
            Dictionary<Object, Object> m = map;
            foreach (var kv in map.ToArray()) if (kv.Key is Component) CopyFields(kv.Key, kv.Value, m);
            return copy;
        }

        static GameObject Shell(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, false) { layer = src.layer, tag = src.tag, mActiveSelf = src.mActiveSelf };
            map[src] = go;
            foreach (Component c in src.mComponents)
            {
                if (c.mDestroyed) continue;
                if (c is Transform) { map[c] = go.AddComponentInternal(c.GetType()); continue; }
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.mGameObject = go;
                go.mComponents.Add(n);
                map[c] = n;
            }
            foreach (Transform child in src.mTransform.mChildren)
            {
                GameObject cc = Shell(child.gameObject, map);
                cc.mTransform.mParent = go.mTransform;
                go.mTransform.mChildren.Add(cc.mTransform);
            }
            return go;
        }

        internal static ScriptableObject CloneAsset(ScriptableObject so)
        {
            ScriptableObject copy = ScriptableObject.CreateInstance(so.GetType());
            copy.name = so.name + "(Clone)";
            CopyFields(so, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance));
            return copy;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in AssetLoader.SerializedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _: return v;
                case UnityEventBase e: return e.CloneWith(o => o != null && map.TryGetValue(o, out Object m) ? m : o);
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                case IList l when v.GetType().IsGenericType:
                    IList list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object x in l) list.Add(CopyValue(x, map));
                    return list;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || AssetLoader.IsStub(t) && t.IsValueType) return v;
            object copy = t.IsValueType ? Activator.CreateInstance(t) : Activator.CreateInstance(t, true);
            CopyFields(v, copy, map);
            return copy;
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToNode(obj).ToJsonString(); }
        public static T FromJson<T>(string json) { return (T)FromNode(JsonNode.Parse(json), typeof(T)); }

        static JsonNode ToNode(object v)
        {
            if (v == null) return null;
            Type t = v.GetType();
            if (v is string || t.IsPrimitive) return JsonValue.Create(v);
            if (t.IsEnum) return JsonValue.Create(System.Convert.ToInt32(v));
            if (v is IList l) return new JsonArray(l.Cast<object>().Select(ToNode).ToArray());
            JsonObject o = new JsonObject();
            foreach (FieldInfo f in AssetLoader.SerializedFields(t)) o[f.Name] = ToNode(f.GetValue(v));
            return o;
        }

        static object FromNode(JsonNode n, Type t)
        {
            if (n == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (n is JsonObject o)
            {
                object v = Activator.CreateInstance(t, true);
                foreach (FieldInfo f in AssetLoader.SerializedFields(t))
                    if (o.ContainsKey(f.Name)) f.SetValue(v, FromNode(o[f.Name], f.FieldType));
                return v;
            }
            if (n is JsonArray a)
            {
                Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList list = t.IsArray ? Array.CreateInstance(e, a.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < a.Count; i++) { object x = FromNode(a[i], e); if (t.IsArray) list[i] = x; else list.Add(x); }
                return list;
            }
            return AssetLoader.ConvertString(n.GetValueKind() == System.Text.Json.JsonValueKind.String ? (string)n : n.ToJsonString(), t);
        }
    }
}
