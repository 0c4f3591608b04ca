// Engine stand-in: what Unity's serializer does to a script's fields: a new component's serialized
// list, array, string or [Serializable] class starts empty, not null; Instantiate copies the serialized
// fields and points references into the copied hierarchy at their copies. The engine's own components
// (colliders, renderers, UI ...) keep their state in [SerializeField] fields, as Unity's do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serializer
    {
        /// <summary>
        /// Past this depth, plain class fields are left null on a new object and shared rather than
        /// copied by Copy, where Unity's serializer allows ten levels.
        /// </summary>
        private const int MaxDepth = 7;
        private static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

        private static List<FieldInfo> SerializedFields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var list)) return list;
            list = new List<FieldInfo>();
            for (var t = type; t != null && !IsCore(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly && IsSerializable(f.FieldType))
                        list.Add(f);
            s_Fields[type] = list;
            return list;
        }

        // The core classes, whose fields are the engine's bookkeeping, not serialized state.
        private static bool IsCore(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject);
        }

        private static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            // A list of lists or of arrays passes here, and an array of lists passes above,
            // whereas Unity does not serialize nested collections.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Assembly == typeof(Object).Assembly);
        }

        private static bool IsPlainClass(Type t)
        {
            return t.IsClass && t != typeof(string) && !t.IsArray && !typeof(Object).IsAssignableFrom(t)
                && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
        }

        public static void InitFields(object target)
        {
            InitFields(target, 0);
        }

        private static void InitFields(object target, int depth)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                var t = f.FieldType;
                if (f.GetValue(target) != null || t.IsValueType || typeof(Object).IsAssignableFrom(t)) continue;
                object value = null;
                if (t == typeof(string)) value = "";
                else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType) value = Activator.CreateInstance(t);
                else if (depth < MaxDepth && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    value = Activator.CreateInstance(t, true);
                    InitFields(value, depth + 1);
                }
                if (value != null) f.SetValue(target, value);
            }
        }

        public static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(source.GetType()))
                f.SetValue(target, Copy(f.GetValue(source), map, 0));
        }

        private static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var t = value.GetType();
            if (t.IsArray)
            {
                var src = (Array)value;
                var dst = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) dst.SetValue(Copy(src.GetValue(i), map, depth), i);
                return dst;
            }
            if (value is IList list && t.IsGenericType)
            {
                var dst = (IList)Activator.CreateInstance(t);
                foreach (var item in list) dst.Add(Copy(item, map, depth));
                return dst;
            }
            if (IsPlainClass(t) && depth < MaxDepth && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                var dst = Activator.CreateInstance(t, true);
                foreach (var f in SerializedFields(t))
                    f.SetValue(dst, Copy(f.GetValue(value), map, depth + 1));
                return dst;
            }
            return value;
        }
    }
}
