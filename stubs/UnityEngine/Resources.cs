// Stand-in for Unity's asset side: Resources (from the Resources/ folder beside the program, prefabs in the plain
// layout format of the README's "Prefab layout" section), the serialized-field copy that Instantiate does, PlayerPrefs
// (a file beside the program) and JsonUtility. Not Unity: only what the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Audio;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path)
        {
            string file = FindFile(path, null);
            if (file == null) return null;
            Type type = Path.GetExtension(file) switch { ".prefab" => typeof(GameObject), ".png" => typeof(Texture2D), _ => typeof(TextAsset) };
            return Load(path, type);
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
            => new ResourceRequest { asset = Load<T>(path) };

        static Object Load(string path, Type type)
        {
            if (s_Cache.TryGetValue((path, type), out Object cached)) return cached;
            bool wantsPrefab = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            string ext = wantsPrefab ? ".prefab"
                : type == typeof(Texture2D) || type == typeof(Sprite) ? ".png"
                : typeof(ScriptableObject).IsAssignableFrom(type) ? ".json"
                : type == typeof(AudioMixer) ? ".mixer" : null;
            string file = FindFile(path, ext);
            if (file == null) return null;
            string name = Path.GetFileNameWithoutExtension(file);
            Object asset;
            if (wantsPrefab)
            {
                GameObject root = Serialization.LoadPrefab(File.ReadAllLines(file), Load);
                asset = type == typeof(GameObject) ? root : root.GetComponent(type);
            }
            else if (type == typeof(Texture2D) || type == typeof(Sprite))
            {
                byte[] png = File.ReadAllBytes(file);
                // Only the width and height are read from the PNG header, and no pixel data is
                // loaded into the texture, unlike Unity's imported textures.
                var texture = new Texture2D(ReadInt(png, 16), ReadInt(png, 20)) { name = name };
                asset = type == typeof(Texture2D) ? texture : Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            }
            else if (type == typeof(TextAsset)) asset = new TextAsset(File.ReadAllText(file));
            else if (type == typeof(AudioMixer)) asset = new AudioMixer(File.ReadAllLines(file));
            else if (typeof(ScriptableObject).IsAssignableFrom(type)) asset = (Object)JsonUtility.FromJson(File.ReadAllText(file), type);
            else if (type == typeof(AudioClip) || type == typeof(RenderTexture) || type == typeof(Object))
                asset = (Object)Activator.CreateInstance(type);
            else return null;
            if (asset != null) asset.name = name;
            return s_Cache[(path, type)] = asset;
        }

        static string FindFile(string path, string ext)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            if (!Directory.Exists(dir)) return null;
            string stem = Path.GetFileName(path);
            return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == stem)
                .FirstOrDefault(f => ext == null || Path.GetExtension(f) == ext);
        }

        static int ReadInt(byte[] data, int at) => data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3];
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    internal static class Serialization
    {
        internal static bool BuildingAsset;

        /// <summary>Builds a prefab asset from its layout lines: objects by indent, then components, then fields.</summary>
        internal static GameObject LoadPrefab(string[] lines, Func<string, Type, Object> load)
        {
            var stack = new List<GameObject>();
            var fields = new List<(Component comp, string[] settings)>();
            GameObject root = null;
            BuildingAsset = true;
            try
            {
                foreach (string line in lines)
                {
                    string text = line.Trim();
                    if (text.Length == 0 || text.StartsWith("#")) continue;
                    int depth = (line.Length - line.TrimStart(' ').Length) / 2;
                    string[] parts = text.Split('|').Select(p => p.Trim()).ToArray();
                    string[] head = parts[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    var go = new GameObject(head[0]);
                    foreach (string setting in head.Skip(1))
                    {
                        string[] kv = setting.Split('=', 2);
                        if (kv[0] == "tag") go.tag = kv[1];
                        else if (kv[0] == "active") go.m_ActiveSelf = bool.Parse(kv[1]);
                    }
                    stack.RemoveRange(depth, stack.Count - depth);
                    if (depth > 0) go.transform.SetParent(stack[depth - 1].transform, false);
                    else root = go;
                    stack.Add(go);
                    foreach (string part in parts.Skip(1))
                    {
                        string[] words = part.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        Type type = ComponentType(words[0]);
                        // A component already there (the Transform, or one added through RequireComponent) is reused.
                        Component comp = go.m_Components.FirstOrDefault(c => c.GetType() == type) ?? go.AddComponent(type);
                        fields.Add((comp, words.Skip(1).ToArray()));
                    }
                }
            }
            finally
            {
                BuildingAsset = false;
            }
            foreach (var (comp, settings) in fields)
                foreach (string setting in settings)
                {
                    string[] kv = setting.Split('=', 2);
                    SetMember(comp, kv[0], kv[1], root, load);
                }
            return root;
        }

        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        static Type ComponentType(string name)
        {
            if (s_Types.TryGetValue(name, out Type type)) return type;
            type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
            return s_Types[name] = type ?? throw new ArgumentException("Unknown component " + name);
        }

        static void SetMember(Component comp, string member, string text, GameObject root, Func<string, Type, Object> load)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = comp.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(member, flags | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    field.SetValue(comp, Parse(text, field.FieldType, root, load));
                    return;
                }
                PropertyInfo prop = t.GetProperty(member, flags | BindingFlags.DeclaredOnly);
                if (prop != null && prop.CanWrite)
                {
                    prop.SetValue(comp, Parse(text, prop.PropertyType, root, load));
                    return;
                }
            }
            throw new ArgumentException($"{comp.GetType().Name} has no member {member}");
        }

        static object Parse(string text, Type type, GameObject root, Func<string, Type, Object> load)
        {
            if (text.StartsWith("res:")) return load(text.Substring(4), type);
            if (text.StartsWith("@"))
            {
                GameObject go = text == "@." ? root : root.transform.Find(text.Substring(1))?.gameObject
                    ?? throw new ArgumentException("No object " + text);
                return type == typeof(GameObject) ? go : go.GetComponent(type);
            }
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>Clones a hierarchy: objects and components first, then serialized fields with references remapped.</summary>
        internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = CloneObjects(source, map);
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
                CopyFields(pair.Key, pair.Value, typeof(Component), map);
            return copy;
        }

        static GameObject CloneObjects(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, m_ActiveSelf = source.m_ActiveSelf };
            map[source] = copy;
            foreach (Component comp in source.m_Components)
                map[comp] = comp is Transform && !(comp is RectTransform) ? copy.transform : copy.AttachComponent(comp.GetType());
            foreach (Transform child in source.transform.m_Children)
                CloneObjects(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static void CopyFields(object from, object to, Type stopAt, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != stopAt && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    bool serialized = field.IsPublic && !field.IsDefined(typeof(NonSerializedAttribute)) && !field.IsInitOnly
                                      || field.IsDefined(typeof(SerializeField));
                    if (serialized && Copyable(field.FieldType))
                        field.SetValue(to, CopyValue(field.GetValue(from), map));
                }
        }

        static bool Copyable(Type type) =>
            !typeof(Delegate).IsAssignableFrom(type)
            && (type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || typeof(IList).IsAssignableFrom(type)
                || type.IsDefined(typeof(SerializableAttribute), false) && !(type.Namespace ?? "").StartsWith("System"));

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _: return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list) newList.Add(CopyValue(item, map));
                    return newList;
            }
            if (value.GetType().IsValueType) return value;
            object copy = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, copy, typeof(object), map);
            return copy;
        }
    }

    /// <summary>Kept in PlayerPrefs.json beside the program: read at first use, written on quit.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, JsonElement> s_Store;
        static string FilePath => Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");

        static Dictionary<string, JsonElement> Store => s_Store ??= File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
            : new Dictionary<string, JsonElement>();

        static void Set(string key, object value) => Store[key] = JsonSerializer.SerializeToElement(value);

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static int GetInt(string key, int defaultValue = 0)
            => Store.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f)
            => Store.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;

        public static string GetString(string key, string defaultValue = "")
            => Store.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;

        public static void DeleteAll()
        {
            s_Store = new Dictionary<string, JsonElement>();
            File.Delete(FilePath);
        }

        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Store));
    }

    public static class JsonUtility
    {
        /// <summary>
        /// With IncludeFields, System.Text.Json writes public fields and public properties but
        /// skips private [SerializeField] fields. Unity's JsonUtility writes public and
        /// [SerializeField] fields and no properties.
        /// </summary>
        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), s_Options);
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        /// <summary>
        /// Any type, ScriptableObjects included, gets a new instance here, unlike Unity's
        /// JsonUtility, which throws when asked to create a new MonoBehaviour or ScriptableObject
        /// from JSON.
        /// </summary>
        public static object FromJson(string json, Type type) => JsonSerializer.Deserialize(json, type, s_Options);
    }
}
