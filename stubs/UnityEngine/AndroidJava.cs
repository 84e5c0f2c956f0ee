// Stand-in for the Unity engine's bridge to the Android (Java) side. Java classes are C# classes
// registered by name; calls go to their methods, fields and properties of the same name.
// com.unity3d.player.UnityPlayer is built in: its currentActivity answers getFilesDir().getPath()
// with a folder under Application.persistentDataPath, and UnitySendMessage reaches a GameObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal static readonly Dictionary<string, Type> sClasses = new Dictionary<string, Type>
        {
            { "com.unity3d.player.UnityPlayer", typeof(UnityPlayer) },
        };

        // Host side: makes a C# class answer for a Java class name.
        public static void RegisterClass(string javaClassName, Type type) { sClasses[javaClassName] = type; }

        internal readonly Type mType;
        internal readonly object mInstance;

        internal AndroidJavaObject(Type type, object instance) { mType = type; mInstance = instance; }

        protected static Type Lookup(string className)
        {
            if (!sClasses.TryGetValue(className, out Type t))
                throw new Exception("java.lang.ClassNotFoundException: " + className);
            return t;
        }

        static object Wrap(object value, Type want)
        {
            if (want == typeof(AndroidJavaObject)) return value == null ? null : new AndroidJavaObject(value.GetType(), value);
            if (value == null || want.IsInstanceOfType(value)) return value;
            return Convert.ChangeType(value, want);
        }

        protected object Invoke(bool isStatic, string method, object[] args, Type want)
        {
            BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            foreach (MethodInfo m in mType.GetMethods(flags))
            {
                // Methods are matched by name and argument count only, taking the first one found;
                // Unity's bridge chooses the Java method by the types of the arguments.
                if (m.Name != method || m.GetParameters().Length != args.Length) continue;
                return Wrap(m.Invoke(isStatic ? null : mInstance, args), want);
            }
            throw new Exception("java.lang.NoSuchMethodError: " + mType.Name + "." + method);
        }

        protected object Get(bool isStatic, string field, Type want)
        {
            BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            object target = isStatic ? null : mInstance;
            FieldInfo f = mType.GetField(field, flags);
            if (f != null) return Wrap(f.GetValue(target), want);
            PropertyInfo p = mType.GetProperty(field, flags);
            // Properties are read here when no field matches; Unity's GetStatic reads only Java
            // fields.
            if (p != null) return Wrap(p.GetValue(target), want);
            throw new Exception("java.lang.NoSuchFieldError: " + mType.Name + "." + field);
        }

        public T Call<T>(string methodName, params object[] args) { return (T)Invoke(false, methodName, args, typeof(T)); }
        public T CallStatic<T>(string methodName, params object[] args) { return (T)Invoke(true, methodName, args, typeof(T)); }
        public void CallStatic(string methodName, params object[] args) { Invoke(true, methodName, args, typeof(object)); }
        public T GetStatic<T>(string fieldName) { return (T)Get(true, fieldName, typeof(T)); }
        /// <summary>
        /// Dispose does nothing here; in Unity it releases the reference to the Java object.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(Lookup(className), null) { }
    }

    // The Java side's com.unity3d.player.UnityPlayer.
    public class UnityPlayer
    {
        public static Activity currentActivity { get; } = new Activity();

        // What the Java side calls to reach a script: SendMessage on the GameObject of that name, next frame.
        public static void UnitySendMessage(string objectName, string methodName, string message)
        {
            PlayerLoop.Schedule(0f, () =>
            {
                GameObject go = GameObject.Find(objectName);
                if (go == null) { Debug.LogWarning("UnitySendMessage: no GameObject " + objectName); return; }
                go.SendMessage(methodName, message);
            });
        }

        public class Activity
        {
            public JavaFile getFilesDir() { return new JavaFile(Path.Combine(Application.persistentDataPath, "files")); }
        }

        public class JavaFile
        {
            readonly string mPath;
            public JavaFile(string path) { mPath = path; Directory.CreateDirectory(path); }
            public string getPath() { return mPath; }
        }
    }
}
