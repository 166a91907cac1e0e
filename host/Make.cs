using System;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>What a scene or asset file holds: objects, their components and their serialized fields.</summary>
    public static class Make
    {
        const BindingFlags kFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>A GameObject under the parent (or a root), with these components added.</summary>
        public static GameObject Object(string name, Transform parent = null, params Type[] components)
        {
            GameObject go = new GameObject(name, components);
            if (parent != null)
                go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>A UI object: a GameObject whose transform is a RectTransform.</summary>
        public static GameObject Ui(string name, Transform parent = null, params Type[] components)
        {
            GameObject go = Object(name, parent, typeof(RectTransform));
            foreach (Type type in components)
                go.AddComponent(type);
            return go;
        }

        /// <summary>A ScriptableObject asset with that name.</summary>
        public static T Asset<T>(string name) where T : ScriptableObject
        {
            T asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return asset;
        }

        /// <summary>Sets a serialized field by name, as the scene or asset file would; returns the target.</summary>
        public static T Set<T>(this T target, string field, object value)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, kFields | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return target;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>Reads a field by name (for wiring one object to another's parts).</summary>
        public static object Get(object target, string field)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, kFields | BindingFlags.DeclaredOnly);
                if (info != null)
                    return info.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
