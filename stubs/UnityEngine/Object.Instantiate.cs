// Stand-in for UnityEngine.Object.Instantiate: a deep clone of a GameObject hierarchy (or a ScriptableObject), references remapped into the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public partial class Object
    {
        /// <summary>
        /// Unity also has overloads that take only a parent, or a parent and
        /// instantiateInWorldSpace; this stub has neither.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, true, position, rotation);
        }

        const BindingFlags kFields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Assembly sStubs = typeof(Object).Assembly;

        /// <summary>
        /// A clone that is live in the active scene; Awake/OnEnable run once it is complete (or when the running
        /// scene builder returns). With no pose given, a clone stands where the original stands in the world.
        /// </summary>
        static Object Clone(Object original, Transform parent, bool posed, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            EngineHost.BeginDefer();
            try
            {
                if (!(original is GameObject) && !(original is Component))
                {
                    // An asset (a ScriptableObject, a material...): one object, its fields copied.
                    Object copy = (Object)NewInstance(original.GetType());
                    map[original] = copy;
                    CopyFields(original, copy, map);
                    copy.m_Name = original.m_Name + "(Clone)";
                    if (copy is ScriptableObject)
                        EngineHost.Wake(copy);
                    return copy;
                }
                GameObject source = original as GameObject ?? ((Component)original).m_GameObject;
                List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
                GameObject clone = CloneTree(source, map, pairs);
                foreach (KeyValuePair<Component, Component> pair in pairs)
                    CopyFields(pair.Key, pair.Value, map);
                clone.m_Name = source.m_Name + "(Clone)";

                Transform t = clone.m_Transform;
                if ((object)parent != null)
                    t.SetParent(parent, false);
                if (posed)
                {
                    t.position = position;
                    t.rotation = rotation;
                }
                else if ((object)parent == null)
                {
                    t.m_LocalPosition = source.m_Transform.position;
                    t.m_LocalRotation = source.m_Transform.rotation;
                }
                return (Object)map[original];
            }
            finally
            {
                EngineHost.EndDefer();
            }
        }

        /// <summary>New objects and components mirroring the source tree (constructors run, fields not yet copied).</summary>
        static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            Type[] transformType = source.m_Transform is RectTransform ? new[] { typeof(RectTransform) } : null;
            GameObject clone = new GameObject(source.m_Name, transformType);
            clone.m_ActiveSelf = source.m_ActiveSelf;
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.isStatic = source.isStatic;
            map[source] = clone;
            foreach (Component c in source.m_Components)
            {
                Component copy = c is Transform ? clone.m_Transform : clone.CreateComponent(c.GetType());
                if (!(c is Transform))
                    EngineHost.Wake(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in source.m_Transform.m_Children)
            {
                GameObject childClone = CloneTree(child.m_GameObject, map, pairs);
                if (childClone.m_Scene != null)
                    childClone.m_Scene.roots.Remove(childClone);
                childClone.m_Transform.m_Parent = clone.m_Transform;
                clone.m_Transform.m_Children.Add(childClone.m_Transform);
            }
            return clone;
        }

        // ---- field copying ----

        /// <summary>
        /// Fields declared by the game's scripts follow Unity's serialization rules; fields declared by stand-in types
        /// are all copied (deep), except [NonSerialized] ones and the engine's own links.
        /// </summary>
        static void CopyFields(Object source, Object target, Dictionary<object, object> map)
        {
            for (Type k = source.GetType(); k != typeof(Object) && k != typeof(Component) && k != typeof(Behaviour)
                 && k != typeof(MonoBehaviour) && k != typeof(ScriptableObject); k = k.BaseType)
            {
                foreach (FieldInfo f in k.GetFields(kFields))
                {
                    if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                        continue;
                    if (k == typeof(Transform) && (f.Name == nameof(Transform.m_Parent) || f.Name == nameof(Transform.m_Children)))
                        continue;
                    if (k.Assembly == sStubs)
                        f.SetValue(target, DeepCopy(f.GetValue(source), map));
                    else if (IsSerialized(f))
                        f.SetValue(target, CopySerialized(f.GetValue(source), map, 0));
                }
            }
            if (source is Behaviour b)
                ((Behaviour)target).m_Enabled = b.m_Enabled;
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)))
                return false;
            return IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            // The element type is checked again, so a jagged array or a list of lists passes and
            // is copied here; Unity's serializer skips nested containers, so in Unity such a field
            // keeps its initializer value in the clone.
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializableType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract)
                return false;
            if (t.Assembly == sStubs)
                return true;
            return !IsFramework(t) && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool IsFramework(Type t)
        {
            return t.Assembly == typeof(object).Assembly || t.Assembly.GetName().Name.StartsWith("System", StringComparison.Ordinal);
        }

        /// <summary>A value as Unity's serializer would copy it: by value, each [Serializable] class its own copy.</summary>
        static object CopySerialized(object value, Dictionary<object, object> map, int depth)
        {
            // A null value stays null here. Unity's serializer gives a clone a new default
            // instance for a null field of a [Serializable] class type, and an empty array or list
            // for a null one.
            if (value == null)
                return null;
            if (value is Object o)
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            // The copy follows the value's runtime type, so a subclass stored in a field declared
            // as its base keeps its subclass and its extra fields. Without [SerializeReference],
            // Unity's serializer copies by the declared field type and drops them.
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string)
                return value;
            if (t.Assembly == sStubs)
                return DeepCopy(value, map);
            if (depth > 10)
                return null;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopySerialized(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                    copy.Add(CopySerialized(item, map, depth + 1));
                return copy;
            }
            object result = NewInstance(t);
            for (Type k = t; k != null && k != typeof(object) && k != typeof(ValueType); k = k.BaseType)
            {
                foreach (FieldInfo f in k.GetFields(kFields))
                {
                    if (!f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) && IsSerialized(f))
                        f.SetValue(result, CopySerialized(f.GetValue(value), map, depth + 1));
                }
            }
            return result;
        }

        /// <summary>
        /// A deep copy for stand-in state: objects of the stand-ins and the game get field-by-field copies, lists,
        /// dictionaries and arrays new collections, engine objects are remapped, everything else is shared.
        /// </summary>
        static object DeepCopy(object value, Dictionary<object, object> map)
        {
            if (value == null)
                return null;
            if (value is Object o)
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type t = value.GetType();
            if (value is Delegate d)
                return RemapDelegate(d, map);
            if (t.IsPrimitive || t.IsEnum || value is string || value is Type || value is MemberInfo)
                return value;
            if (!t.IsValueType && map.TryGetValue(value, out object seen))
                return seen;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(DeepCopy(array.GetValue(i), map), i);
                return copy;
            }
            if (IsFramework(t))
            {
                if (t.IsGenericType && (value is IList || value is IDictionary || t.GetGenericTypeDefinition() == typeof(HashSet<>)))
                    return CopyCollection(value, t, map);
                return value;
            }
            object result = t.IsValueType ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
            if (!t.IsValueType)
                map[value] = result;
            for (Type k = t; k != null && k != typeof(object) && k != typeof(ValueType); k = k.BaseType)
            {
                foreach (FieldInfo f in k.GetFields(kFields))
                {
                    if (!f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false))
                        f.SetValue(result, DeepCopy(f.GetValue(value), map));
                }
            }
            return result;
        }

        /// <summary>A listener on an object of the cloned tree now calls the clone's object, as Unity's persistent calls do.</summary>
        static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate one in d.GetInvocationList())
            {
                Delegate copy = one.Target is Object o && map.TryGetValue(o, out object mapped)
                    ? Delegate.CreateDelegate(one.GetType(), mapped, one.Method)
                    : one;
                result = Delegate.Combine(result, copy);
            }
            return result;
        }

        static object CopyCollection(object value, Type t, Dictionary<object, object> map)
        {
            object copy = Activator.CreateInstance(t);
            map[value] = copy;
            if (value is IDictionary dict)
            {
                foreach (DictionaryEntry e in dict)
                    ((IDictionary)copy)[DeepCopy(e.Key, map)] = DeepCopy(e.Value, map);
            }
            else if (value is IList list)
            {
                foreach (object item in list)
                    ((IList)copy).Add(DeepCopy(item, map));
            }
            else
            {
                MethodInfo add = t.GetMethod("Add");
                foreach (object item in (IEnumerable)value)
                    add.Invoke(copy, new[] { DeepCopy(item, map) });
            }
            return copy;
        }

        static object NewInstance(Type t)
        {
            if (t.IsValueType)
                return Activator.CreateInstance(t);
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }
    }
}
