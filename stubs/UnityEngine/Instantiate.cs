// Stand-in for the Unity engine: Instantiate, which copies an object tree and its serialized fields as Unity's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const int MaxDepth = 10;
        private const BindingFlags DeclaredFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        internal static T Instantiate<T>(T original, Transform parent, bool hasParent, bool placed, Vector3 position, Quaternion rotation) where T : Object
        {
            if (ReferenceEquals(original, null) || original.destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceRoot = original is GameObject go ? go : (original as Component)?.owner;
            if (ReferenceEquals(sourceRoot, null))
            {
                throw new NotSupportedException("The stand-in instantiates only game objects and components.");
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<(Component, Component)> pairs = new List<(Component, Component)>();
            GameObject copy = CopyTree(sourceRoot, null, map, pairs);
            copy.name = sourceRoot.name + " (Clone)";
            foreach ((Component from, Component to) in pairs)
            {
                to.CopyStateFrom(from);
                if (to is MonoBehaviour)
                {
                    foreach (FieldInfo field in SerializedFields(to.GetType(), typeof(MonoBehaviour)))
                    {
                        field.SetValue(to, CopyValue(field.GetValue(from), field.FieldType, map, 0));
                    }
                }
            }
            Transform root = copy.transform;
            Transform source = sourceRoot.transform;
            // With a parent, the position and rotation are not applied even when placed is set,
            // whereas Unity's Instantiate with position, rotation and parent puts the copy at that
            // world pose.
            if (hasParent)
            {
                root.Attach(parent);
            }
            else if (placed)
            {
                root.localPos = position;
                root.localRot = rotation;
            }
            else
            {
                root.localPos = source.position;
                root.localRot = source.rotation;
            }
            Engine.Activate(copy);
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            Transform sourceTransform = source.transform;
            Transform transform;
            if (sourceTransform is RectTransform sourceRect)
            {
                RectTransform rect = new RectTransform();
                rect.sizeDelta = sourceRect.sizeDelta;
                transform = rect;
            }
            else
            {
                transform = new Transform();
            }
            transform.localPos = sourceTransform.localPos;
            transform.localRot = sourceTransform.localRot;
            transform.localScl = sourceTransform.localScl;
            GameObject copy = new GameObject(source.name, transform);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.active = source.active;
            transform.Attach(parent);
            map[source] = copy;
            map[sourceTransform] = transform;
            foreach (Component component in source.components)
            {
                if (component is Transform || component.destroyed)
                {
                    continue;
                }
                Component twin = (Component)Activator.CreateInstance(component.GetType(), true);
                twin.owner = copy;
                copy.components.Add(twin);
                map[component] = twin;
                pairs.Add((component, twin));
                if (twin is MonoBehaviour behaviour)
                {
                    Engine.behaviours.Add(behaviour);
                }
            }
            foreach (Transform child in sourceTransform.children.ToArray())
            {
                CopyTree(child.owner, transform, map, pairs);
            }
            return copy;
        }

        // Engine objects inside the copied tree become their copies; lists, arrays and [Serializable]
        // classes are copied deeply; anything Unity would not serialize is left to the field initializer.
        private static object CopyValue(object value, Type type, Dictionary<object, object> map, int depth)
        {
            // A null field stays null here, whereas Unity's serializer turns a null array or list
            // into an empty one and a null [Serializable] class field into a new instance, so
            // copies made in Unity never hold those nulls.
            if (value == null)
            {
                return null;
            }
            if (value is Object engineObject)
            {
                return map.TryGetValue(engineObject, out object twin) ? twin : engineObject;
            }
            // Every struct is copied whole, private and unmarked fields included, and
            // IsSerializable accepts any value type, whereas Unity copies only structs marked
            // [Serializable], and only their serialized fields.
            if (type.IsValueType || value is string)
            {
                return value;
            }
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                Array source = (Array)value;
                Array array = Array.CreateInstance(element, source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    array.SetValue(CopyValue(source.GetValue(i), element, map, depth), i);
                }
                return array;
            }
            if (IsList(type))
            {
                Type element = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, element, map, depth));
                }
                return list;
            }
            if (depth >= MaxDepth)
            {
                return null;
            }
            ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            object copy = constructor != null ? constructor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
            foreach (FieldInfo field in SerializedFields(type, typeof(object)))
            {
                field.SetValue(copy, CopyValue(field.GetValue(value), field.FieldType, map, depth + 1));
            }
            return copy;
        }

        // Public or [SerializeField] instance fields of a type Unity serializes, up to (not including) the stop type.
        private static List<FieldInfo> SerializedFields(Type type, Type stop)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out List<FieldInfo> cached))
                {
                    return cached;
                }
                List<FieldInfo> fields = new List<FieldInfo>();
                for (Type t = type; t != null && t != stop; t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(DeclaredFields))
                    {
                        if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false))
                        {
                            continue;
                        }
                        if ((field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && IsSerializable(field.FieldType))
                        {
                            fields.Add(field);
                        }
                    }
                }
                fieldCache[type] = fields;
                return fields;
            }
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsElement(type.GetElementType());
            }
            if (IsList(type))
            {
                return IsElement(type.GetGenericArguments()[0]);
            }
            return IsPlainClass(type);
        }

        private static bool IsElement(Type type)
        {
            return !type.IsArray && !IsList(type) && IsSerializable(type);
        }

        private static bool IsPlainClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly
                && (type.Namespace == null || !type.Namespace.StartsWith("System", StringComparison.Ordinal));
        }

        private static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }
    }
}
