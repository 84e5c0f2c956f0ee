// Stand-in for the Unity engine: the GameObject tree, its components, activation and cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> sRoots = new List<GameObject>();

        internal readonly List<Component> mComponents = new List<Component>();
        bool mActiveSelf = true;
        Transform mTransform;

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (Type t in components)
                if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        GameObject(string name, bool rect)
        {
            this.name = name;
            mTransform = rect ? new RectTransform() : new Transform();
            mTransform.mGameObject = this;
            mComponents.Add(mTransform);
            sRoots.Add(this);
        }

        public Transform transform { get { return mTransform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return mActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (mDestroyed || !mActiveSelf) return false;
                Transform p = mTransform.parent;
                if (p == null) return mTransform.mDetached == false;
                return p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value) return;
            bool was = activeInHierarchy;
            mActiveSelf = value;
            bool now = activeInHierarchy;
            if (was != now) OnHierarchyActiveChanged(now);
        }

        internal void OnHierarchyActiveChanged(bool active)
        {
            if (active) AwakeTree(); else DisableTree();
        }

        // Awake and OnEnable for every component in the active part of the tree (Unity order: parents first).
        internal void AwakeTree()
        {
            if (!activeInHierarchy) return;
            foreach (Component c in mComponents.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.mDestroyed)
                {
                    if (!mb.mAwoken)
                    {
                        mb.mAwoken = true;
                        PlayerLoop.Register(mb);
                        mb.SendLifecycle("Awake");
                    }
                    if (mb.enabled && !mb.mDestroyed && activeInHierarchy) mb.SendLifecycle("OnEnable");
                }
            }
            foreach (Transform child in mTransform.ChildrenCopy())
                if (child.gameObject.mActiveSelf) child.gameObject.AwakeTree();
        }

        void DisableTree()
        {
            foreach (Component c in mComponents.ToArray())
            {
                if (c is MonoBehaviour mb && mb.mAwoken && mb.enabled) mb.SendLifecycle("OnDisable");
            }
            PlayerLoop.StopCoroutinesOf(this);
            foreach (Transform child in mTransform.ChildrenCopy())
                if (child.gameObject.mActiveSelf) child.gameObject.DisableTree();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(mTransform is RectTransform))
            {
                RectTransform rt = new RectTransform();
                rt.CopyFrom(mTransform);
                mComponents[0] = rt;
                mTransform = rt;
                rt.mGameObject = this;
                return rt;
            }
            // RequireComponent attributes are read here, but nothing is added for them, unlike
            // Unity, which also adds each required component to the GameObject.
            foreach (RequireComponent unused in type.GetCustomAttributes(typeof(RequireComponent), true)) { }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.mGameObject = this;
            mComponents.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy)
            {
                mb.mAwoken = true;
                PlayerLoop.Register(mb);
                mb.SendLifecycle("Awake");
                if (mb.enabled && !mb.mDestroyed) mb.SendLifecycle("OnEnable");
            }
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in mComponents)
                if (c is T t && !c.mDestroyed) return t;
            return null;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in mComponents)
                if (type.IsInstanceOfType(c) && !c.mDestroyed) return c;
            return null;
        }

        public T[] GetComponents<T>() where T : class
        {
            List<T> list = new List<T>();
            foreach (Component c in mComponents)
                if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() where T : class
        {
            T t = GetComponent<T>();
            if (t != null) return t;
            foreach (Transform child in mTransform.ChildrenCopy())
            {
                t = child.gameObject.GetComponentInChildren<T>();
                if (t != null) return t;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() where T : class
        {
            List<T> list = new List<T>();
            CollectComponents(list);
            return list.ToArray();
        }

        void CollectComponents<T>(List<T> list) where T : class
        {
            list.AddRange(GetComponents<T>());
            foreach (Transform child in mTransform.ChildrenCopy()) child.gameObject.CollectComponents(list);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }

        public void SendMessage(string methodName, object value)
        {
            bool found = false;
            foreach (Component c in mComponents.ToArray())
            {
                if (!(c is MonoBehaviour)) continue;
                MethodInfo m = Component.FindMethod(c.GetType(), methodName, value == null ? 0 : 1) ?? Component.FindMethod(c.GetType(), methodName, 1);
                if (m == null) continue;
                found = true;
                object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
                try { m.Invoke(c, args); }
                catch (TargetInvocationException ex)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }
            // A method with no receiver only logs a warning here, while Unity's default
            // SendMessage reports an error.
            if (!found) Debug.LogWarning("SendMessage " + methodName + " has no receiver on " + name);
        }

        /// <summary>
        /// Any string is compared as plain text here, whereas Unity reports an error when the tag
        /// is not defined in the project.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        // Find: a leading '/' is a path from a root; otherwise a name (or path) anywhere, active objects only.
        public static GameObject Find(string name)
        {
            if (name.StartsWith("/"))
            {
                string[] parts = name.Substring(1).Split('/');
                foreach (GameObject root in sRoots.ToArray())
                {
                    if (root.name != parts[0] || !root.activeInHierarchy) continue;
                    Transform t = root.transform;
                    for (int i = 1; i < parts.Length && t != null; i++) t = t.FindDirect(parts[i]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject root in sRoots.ToArray())
            {
                GameObject go = root.FindActiveInTree(name);
                if (go != null) return go;
            }
            return null;
        }

        GameObject FindActiveInTree(string path)
        {
            if (!activeInHierarchy) return null;
            if (name == path) return this;
            if (path.Contains("/"))
            {
                Transform t = mTransform.Find(path);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            foreach (Transform child in mTransform.ChildrenCopy())
            {
                GameObject go = child.gameObject.FindActiveInTree(path);
                if (go != null) return go;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject root in sRoots.ToArray()) root.CollectTagged(tag, list);
            return list.ToArray();
        }

        void CollectTagged(string t, List<GameObject> list)
        {
            if (!activeInHierarchy) return;
            if (tag == t) list.Add(this);
            foreach (Transform child in mTransform.ChildrenCopy()) child.gameObject.CollectTagged(t, list);
        }

        internal override void DestroyNow()
        {
            if (mDestroyed) return;
            foreach (Transform child in mTransform.ChildrenCopy()) child.gameObject.DestroyNow();
            bool active = activeInHierarchy;
            foreach (Component c in mComponents.ToArray())
            {
                if (c is Transform) continue;
                if (c is MonoBehaviour mb && mb.mAwoken)
                {
                    if (active && mb.enabled) mb.SendLifecycle("OnDisable");
                    mb.SendLifecycle("OnDestroy");
                }
                PlayerLoop.Unregister(c);
                c.mDestroyed = true;
            }
            PlayerLoop.StopCoroutinesOf(this);
            mTransform.SetParent(null, false);
            sRoots.Remove(this);
            mTransform.mDestroyed = true;
            mDestroyed = true;
        }

        // ---- cloning (Object.Instantiate) ----

        internal GameObject CloneTree(Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyStructure(map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
                else if (pair.Key is Transform t) ((Transform)pair.Value).CopyFrom(t);
            }
            copy.name = name + "(Clone)";
            if (parent != null) copy.transform.SetParent(parent, false);
            else { copy.transform.mDetached = false; copy.AwakeTree(); }
            return copy;
        }

        GameObject CopyStructure(Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(name, mTransform is RectTransform);
            copy.tag = tag;
            copy.layer = layer;
            copy.mActiveSelf = mActiveSelf;
            copy.mTransform.mDetached = true;
            map[this] = copy;
            map[mTransform] = copy.mTransform;
            foreach (Component c in mComponents)
            {
                if (c is Transform) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.mGameObject = copy;
                copy.mComponents.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in mTransform.ChildrenCopy())
            {
                GameObject cc = child.gameObject.CopyStructure(map);
                cc.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly) continue;
                    bool engine = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
                    bool serialized = engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (!serialized) continue;
                    object v = f.GetValue(src);
                    if (TryCopyValue(v, f.FieldType, map, out object copy)) f.SetValue(dst, copy);
                }
            }
        }

        static bool TryCopyValue(object v, Type type, Dictionary<Object, Object> map, out object copy)
        {
            copy = null;
            if (v == null) return true;
            if (v is Object o)
            {
                copy = map.TryGetValue(o, out Object mapped) ? mapped : o;
                return true;
            }
            if (type.IsPrimitive || type.IsEnum || v is string || type.IsValueType) { copy = v; return true; }
            if (v is Array arr)
            {
                Type et = type.GetElementType();
                Array na = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++)
                    if (TryCopyValue(arr.GetValue(i), et, map, out object ec)) na.SetValue(ec, i);
                copy = na;
                return true;
            }
            if (v is IList list && type.IsGenericType)
            {
                Type et = type.GetGenericArguments()[0];
                IList nl = (IList)Activator.CreateInstance(type);
                foreach (object e in list)
                    if (TryCopyValue(e, et, map, out object ec)) nl.Add(ec);
                copy = nl;
                return true;
            }
            if (v is Delegate || v is IDictionary) return false;
            // Other reference fields, such as instances of serializable classes, are shared
            // between the original and the clone here, unlike Unity, which serializes them by
            // value and gives the clone its own copy.
            copy = v;
            return true;
        }
    }

}
