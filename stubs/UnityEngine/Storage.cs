// Stand-in for UnityEngine's PlayerPrefs, JsonUtility and Resources (the engine is not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";
        private static readonly object Gate = new object();
        private static Dictionary<string, string> values;
        private static string loadedFolder;

        /// <summary>
        /// In this stub each SetString rewrites the whole JSON file under
        /// Application.persistentDataPath at once, while Unity keeps changes in memory until Save
        /// is called or the application quits.
        /// </summary>
        public static void SetString(string key, string value)
        {
            lock (Gate)
            {
                Current()[key] = value ?? "";
                Write();
            }
        }

        public static string GetString(string key)
        {
            lock (Gate)
            {
                return Current().TryGetValue(key, out string value) ? value : "";
            }
        }

        public static bool HasKey(string key)
        {
            lock (Gate)
            {
                return Current().ContainsKey(key);
            }
        }

        public static void Save()
        {
            lock (Gate)
            {
                Current();
                Write();
            }
        }

        private static Dictionary<string, string> Current()
        {
            string folder = Application.persistentDataPath;
            if (values == null || loadedFolder != folder)
            {
                values = Read(Path.Combine(folder, FileName));
                loadedFolder = folder;
            }
            return values;
        }

        private static Dictionary<string, string> Read(string path)
        {
            if (!File.Exists(path))
            {
                return new Dictionary<string, string>();
            }
            try
            {
                Dictionary<string, string> read = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
                return read ?? new Dictionary<string, string>();
            }
            catch (JsonException e)
            {
                Debug.LogWarning("PlayerPrefs: ignoring unreadable " + path + ": " + e.Message);
                return new Dictionary<string, string>();
            }
        }

        private static void Write()
        {
            string path = Path.Combine(loadedFolder, FileName);
            File.WriteAllText(path, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    public static class JsonUtility
    {
        private const int MaxDepth = 10;

        [ThreadStatic]
        private static int depth;

        private static readonly JsonSerializerOptions Compact = CreateOptions(false);
        private static readonly JsonSerializerOptions Indented = CreateOptions(true);

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            depth = 0;
            return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? Indented : Compact);
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            return JsonSerializer.Deserialize<T>(json, Compact);
        }

        private static JsonSerializerOptions CreateOptions(bool indented)
        {
            DefaultJsonTypeInfoResolver resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(UseSerializedFields);
            JsonSerializerOptions options = new JsonSerializerOptions
            {
                TypeInfoResolver = resolver,
                WriteIndented = indented,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
            };
            if (indented)
            {
                options.IndentSize = 4;
            }
            return options;
        }

        private static void UseSerializedFields(JsonTypeInfo info)
        {
            Type type = info.Type;
            if (info.Kind != JsonTypeInfoKind.Object || type.Assembly == typeof(object).Assembly)
            {
                return;
            }
            info.Properties.Clear();
            if (!type.IsValueType && !type.IsAbstract)
            {
                info.CreateObject = () => CreateInstance(type);
            }
            info.OnSerializing = _ => depth++;
            info.OnSerialized = _ => depth--;
            foreach (FieldInfo field in SerializedFields(type))
            {
                FieldInfo f = field;
                JsonPropertyInfo property = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                property.Get = owner => ValueToWrite(f, owner);
                property.Set = (owner, value) => f.SetValue(owner, value);
                if (IsNestedObject(f.FieldType))
                {
                    property.ShouldSerialize = (owner, value) => depth < MaxDepth;
                }
                info.Properties.Add(property);
            }
        }

        private static object CreateInstance(Type type)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + "'.");
            }
            return NewInstance(type);
        }

        private static object NewInstance(Type type)
        {
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        private static object ValueToWrite(FieldInfo field, object owner)
        {
            object value = field.GetValue(owner);
            if (value != null)
            {
                return value;
            }
            Type type = field.FieldType;
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (IsNestedObject(type) && depth < MaxDepth)
            {
                return NewInstance(type);
            }
            return null;
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                chain.Add(t);
            }
            chain.Reverse();
            HashSet<string> names = new HashSet<string>();
            foreach (Type t in chain)
            {
                if (typeof(Object).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly)
                {
                    continue;
                }
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
                    {
                        continue;
                    }
                    if (!IsSerializableType(field.FieldType) || !names.Add(field.Name))
                    {
                        continue;
                    }
                    yield return field;
                }
            }
        }

        private static bool IsSerializableType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsElementType(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsElementType(type.GetGenericArguments()[0]);
            }
            return IsElementType(type);
        }

        private static bool IsElementType(Type type)
        {
            if (type.IsPrimitive)
            {
                return type != typeof(IntPtr) && type != typeof(UIntPtr);
            }
            if (type == typeof(string) || type.IsEnum)
            {
                return true;
            }
            return IsNestedObject(type);
        }

        private static bool IsNestedObject(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type.IsArray || type.IsPointer || type.IsByRef)
            {
                return false;
            }
            if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
            {
                return false;
            }
            if (type.Assembly == typeof(object).Assembly || typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type))
            {
                return false;
            }
            return type.IsDefined(typeof(SerializableAttribute), false);
        }
    }

    public static class Resources
    {
        /// <summary>
        /// In this stub only a T that a TextAsset can be assigned to gets anything, read as text
        /// from a Resources folder beside the program's binaries, and any other type gives null;
        /// Unity loads any asset type from the Resources folders built into the player.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset)) || string.IsNullOrEmpty(path))
            {
                return null;
            }
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('/', Path.DirectorySeparatorChar));
            string folder = Path.GetDirectoryName(full);
            string stem = Path.GetFileName(full);
            if (string.IsNullOrEmpty(stem) || !Directory.Exists(folder))
            {
                return null;
            }
            List<string> matches = new List<string>();
            foreach (string file in Directory.GetFiles(folder, stem + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(file) == stem)
                {
                    matches.Add(file);
                }
            }
            if (matches.Count == 0)
            {
                return null;
            }
            matches.Sort(StringComparer.Ordinal);
            TextAsset asset = new TextAsset(File.ReadAllText(matches[0]));
            asset.name = stem;
            return asset as T;
        }
    }
}
