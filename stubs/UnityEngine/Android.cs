// Engine stand-in: the Android Java bridge. No Java runs here; a C# stand-in registered for a Java class
// name takes the calls made on that class:
//     AndroidJavaClass.Register("com.example.SomeClass", standIn);   // e.g. from stubs/Plugins
// CallStatic and GetStatic on new AndroidJavaClass("com.example.SomeClass") reach the stand-in's method,
// field or property of that name (instance or static, matched by name and argument count, through
// reflection). An object such a call returns as an AndroidJavaObject wraps the C# object the stand-in
// returned, and Call on it reaches that object's methods the same way. Calls on a class that has no
// stand-in, or for a member the stand-in lacks, do nothing and return the default value.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public static class AndroidJNI
    {
        public static int AttachCurrentThread() { return 0; }
    }

    public class AndroidJavaObject : IDisposable
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        private readonly object m_StandIn;

        internal AndroidJavaObject(object standIn)
        {
            m_StandIn = standIn;
        }

        public void Call(string methodName, params object[] args) { Invoke(methodName, args); }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Wrap<ReturnType>(Invoke(methodName, args)); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Wrap<ReturnType>(Invoke(methodName, args)); }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (m_StandIn == null) return default(FieldType);
            var field = m_StandIn.GetType().GetField(fieldName, Members);
            if (field != null) return Wrap<FieldType>(field.GetValue(m_StandIn));
            var property = m_StandIn.GetType().GetProperty(fieldName, Members);
            return property != null ? Wrap<FieldType>(property.GetValue(m_StandIn)) : default(FieldType);
        }

        public void Dispose() { }

        private object Invoke(string methodName, object[] args)
        {
            if (m_StandIn == null) return null;
            foreach (var m in m_StandIn.GetType().GetMethods(Members))
            {
                if (m.Name != methodName || m.GetParameters().Length != args.Length) continue;
                try { return m.Invoke(m_StandIn, args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
            return null;
        }

        private static T Wrap<T>(object value)
        {
            if (value == null) return default(T);
            if (typeof(T) == typeof(AndroidJavaObject) && !(value is AndroidJavaObject)) value = new AndroidJavaObject(value);
            return (T)value;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        private static readonly Dictionary<string, object> s_StandIns = new Dictionary<string, object>();

        public AndroidJavaClass(string className)
            : base(s_StandIns.TryGetValue(className, out var standIn) ? standIn : null)
        {
        }

        /// <summary>Registers the C# stand-in that takes the calls made on the named Java class; null removes it.</summary>
        public static void Register(string className, object standIn)
        {
            if (standIn == null) s_StandIns.Remove(className);
            else s_StandIns[className] = standIn;
        }
    }
}
