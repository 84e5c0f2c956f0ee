// Stand-in for the Unity engine (UnityEngine.dll): only the members the game's scripts call.
// Objects, components and their lifecycle; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool mDestroyed;
        [NonSerialized] string mName = string.Empty;

        public virtual string name { get { return mName; } set { mName = value; } }

        internal static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.mDestroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aDead = !IsAlive(a), bDead = !IsAlive(b);
            if (aDead || bDead) return aDead && bDead;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return IsAlive(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !IsAlive(this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            if (t > 0f) { PlayerLoop.Schedule(t, () => Destroy(obj, 0f)); return; }
            PlayerLoop.DestroyAtEndOfFrame(obj);
        }
        public static void DestroyImmediate(Object obj) { if (IsAlive(obj)) obj.DestroyNow(); }
        public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
        /// <summary>
        /// The body is empty here, so the call has no effect, while Unity keeps the target alive
        /// across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        internal virtual void DestroyNow() { mDestroyed = true; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // Clone already runs Awake and OnEnable on the copy before the position and rotation
            // below are set, whereas in Unity those callbacks already see the given pose.
            T copy = (T)Clone(original, null);
            GameObject go = copy as GameObject ?? (copy as Component)?.gameObject;
            if (go != null) { go.transform.position = position; go.transform.rotation = rotation; }
            return copy;
        }

        static Object Clone(Object original, Transform parent)
        {
            if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject ?? (original as Component)?.gameObject;
            // Objects that are neither a GameObject nor a Component come back as the same
            // instance, unlike Unity, which makes a copy.
            if (go == null) return original;
            GameObject copy = go.CloneTree(parent);
            if (original is GameObject) return copy;
            int index = go.mComponents.IndexOf((Component)original);
            return copy.mComponents[index];
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }

    public class Component : Object
    {
        [NonSerialized] internal GameObject mGameObject;
        public GameObject gameObject { get { return mGameObject; } }
        public Transform transform { get { return mGameObject.transform; } }
        public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }
        public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }
        public T GetComponent<T>() where T : class { return mGameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }
        public T[] GetComponents<T>() where T : class { return mGameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() where T : class { return mGameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : class { return mGameObject.GetComponentsInChildren<T>(); }

        internal override void DestroyNow()
        {
            if (mDestroyed) return;
            if (this is Transform) { mGameObject.DestroyNow(); return; }
            if (this is Behaviour b && mGameObject.activeInHierarchy && b.enabled) b.SendLifecycle("OnDisable");
            if (this is MonoBehaviour mb && mb.mAwoken) mb.SendLifecycle("OnDestroy");
            mGameObject.mComponents.Remove(this);
            PlayerLoop.Unregister(this);
            base.DestroyNow();
        }

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == argCount) return m;
                }
            }
            return null;
        }

        internal void SendLifecycle(string method)
        {
            MethodInfo m = FindMethod(GetType(), method, 0);
            if (m == null) return;
            try
            {
                object r = m.Invoke(this, null);
                if (r is IEnumerator e && this is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }
    }

    public class Behaviour : Component
    {
        bool mEnabled = true;
        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value) return;
                mEnabled = value;
                if (mGameObject != null && mGameObject.activeInHierarchy) SendLifecycle(value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled { get { return mEnabled && mGameObject.activeInHierarchy; } }
    }

    public class Coroutine
    {
        internal IEnumerator mRoutine;
        internal Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        internal MonoBehaviour mOwner;
        internal bool mDone;
        internal Func<bool> mWaitUntil;
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float mSeconds;
        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool mAwoken;
        [NonSerialized] internal bool mStarted;

        public void Invoke(string methodName, float time)
        {
            PlayerLoop.AddInvoke(this, methodName, time);
        }
        public void CancelInvoke() { PlayerLoop.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { PlayerLoop.CancelInvoke(this, methodName); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { mRoutine = routine, mOwner = this };
            c.mStack.Push(routine);
            if (!gameObject.activeInHierarchy)
            {
                // Unity reports this case as an error, while here it is only a warning.
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                c.mDone = true;
                return c;
            }
            PlayerLoop.AddCoroutine(c);
            PlayerLoop.StepCoroutine(c);
            return c;
        }
    }
}
