// Stand-in for Unity's Instantiate (the engine is not available here): deep-clones an object tree,
// copying serialized fields and remapping references that point inside the original to the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies a GameObject tree in the manner of Unity's Instantiate. Copying runs in two passes:
    /// CopyTree first creates every object and component and records each original-to-copy pair in
    /// the map. Only then are component fields copied, so a reference to any object inside the tree
    /// resolves to its copy. Fields follow Unity's serialization rules: public or SerializeField
    /// fields, no readonly fields, no delegates and no NonSerialized fields.
    /// </summary>
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static GameObject Clone(GameObject source, Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = null;
            Engine.Deferred(() =>
            {
                clone = CopyTree(source, map);
                clone.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component && !(pair.Key is Transform))
                    {
                        CopyFields(pair.Key, pair.Value, map, 0);
                        if (pair.Key is Behaviour b)
                        {
                            ((Behaviour)pair.Value).enabled = b.enabled;
                        }
                    }
                }
                if (parent != null)
                {
                    clone.transform.SetParent(parent, false);
                }
            });
            return clone;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            go.activeSelfValue = source.activeSelfValue;
            map[source] = go;
            if (source.transform is RectTransform)
            {
                go.AddComponent<RectTransform>();
            }
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (!(c is Transform) && !c.destroyed)
                {
                    map[c] = go.AddComponent(c.GetType());
                }
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject copy = CopyTree(child.gameObject, map);
                copy.transform.parentValue = go.transform;
                go.transform.children.Add(copy.transform);
            }
            return go;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = source.GetType(); t != null && t != typeof(object) && !IsEngineBase(t); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in t.GetFields(Fields))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(field.FieldType)
                        || !engineType && !field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
                    {
                        continue;
                    }
                    if (Copy(field.GetValue(source), map, depth, out object value))
                    {
                        field.SetValue(target, value);
                    }
                }
            }
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
        }

        static bool Copy(object value, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = value;
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return true;
            }
            if (value is Object o)
            {
                result = map.TryGetValue(o, out Object mapped) ? mapped : o;
                return true;
            }
            Type type = value.GetType();
            if (IsUnityEvent(type))
            {
                // Every UnityEvent becomes a fresh, empty instance, so its listeners are dropped,
                // whereas Unity copies the persistent listeners with the object.
                result = Activator.CreateInstance(type);
                return true;
            }
            if (depth > 7)
            {
                result = null;
                return true;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    Copy(array.GetValue(i), map, depth + 1, out object element);
                    copy.SetValue(element, i);
                }
                result = copy;
                return true;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    Copy(item, map, depth + 1, out object element);
                    copy.Add(element);
                }
                result = copy;
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == typeof(Object).Assembly && !(value is IEnumerable))
            {
                object copy = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, map, depth + 1);
                result = copy;
                return true;
            }
            return false;
        }

        static bool IsUnityEvent(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t.Namespace == "UnityEngine.Events")
                {
                    return true;
                }
            }
            return false;
        }
    }
}
