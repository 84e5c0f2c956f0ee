// Stand-in for the Unity engine: Transform and RectTransform with the 2-D maths the scripts use
// (rotation is kept but not applied to points).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the parent, the child list, and the local position, scale and rotation. World position
    /// is found by walking up the parents, and reparenting keeps the scene's root list and active
    /// state in step.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform mParent;
        [NonSerialized] internal readonly List<Transform> mChildren = new List<Transform>();
        [NonSerialized] internal bool mDetached;
        internal Vector3 mLocalPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        /// <summary>
        /// This reads and writes the local rotation. In Unity this property is the world rotation,
        /// combined with every parent's.
        /// </summary>
        public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }

        internal virtual void CopyFrom(Transform t)
        {
            mLocalPosition = t.mLocalPosition;
            localScale = t.localScale;
            localRotation = t.localRotation;
        }

        public Transform parent { get { return mParent; } set { SetParent(value, true); } }
        public int childCount { get { return mChildren.Count; } }
        public Transform GetChild(int index) { return mChildren[index]; }
        internal Transform[] ChildrenCopy() { return mChildren.ToArray(); }
        public IEnumerator GetEnumerator() { return ChildrenCopy().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == mParent) return;
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 world = position;
            if (mParent != null) mParent.mChildren.Remove(this);
            else GameObject.sRoots.Remove(gameObject);
            mParent = p;
            if (p != null) p.mChildren.Add(this);
            else if (!mDestroyed && !gameObject.mDestroyed) GameObject.sRoots.Add(gameObject);
            mDetached = false;
            // Only the world position is kept here, while Unity also adjusts the local rotation
            // and scale so they stay the same in the world.
            if (worldPositionStays) position = world;
            bool nowActive = gameObject.activeInHierarchy;
            if (wasActive != nowActive) gameObject.OnHierarchyActiveChanged(nowActive);
        }

        public void DetachChildren()
        {
            foreach (Transform c in ChildrenCopy()) c.SetParent(null, true);
        }

        public void SetSiblingIndex(int index)
        {
            // A root transform is left where it is in this stub, while Unity reorders it among the
            // scene's root objects.
            if (mParent == null) return;
            mParent.mChildren.Remove(this);
            mParent.mChildren.Insert(Math.Max(0, Math.Min(index, mParent.mChildren.Count)), this);
        }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        internal Transform FindDirect(string n)
        {
            foreach (Transform c in mChildren) if (c.name == n) return c;
            return null;
        }

        // Find a child by name or by a path of names below this transform.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.FindDirect(part);
                if (t == null) return null;
            }
            return t;
        }

        public virtual Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }

        public Vector3 position
        {
            get { return mParent == null ? localPosition : mParent.TransformPoint(localPosition); }
            set { localPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPosition + Vector3.Scale(localScale, p);
            return mParent == null ? local : mParent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = mParent == null ? p : mParent.InverseTransformPoint(p);
            Vector3 d = inParent - localPosition;
            return new Vector3(Div(d.x, localScale.x), Div(d.y, localScale.y), Div(d.z, localScale.z));
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 anchoredPosition;

        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            if (t is RectTransform r)
            {
                anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot;
                sizeDelta = r.sizeDelta; anchoredPosition = r.anchoredPosition;
            }
        }

        Rect ParentRect { get { return mParent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0); } }

        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                float w = pr.width * (anchorMax.x - anchorMin.x) + sizeDelta.x;
                float h = pr.height * (anchorMax.y - anchorMin.y) + sizeDelta.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                float ax = Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x);
                float ay = Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y);
                return new Vector2(pr.xMin + pr.width * ax, pr.yMin + pr.height * ay);
            }
        }

        public override Vector3 localPosition
        {
            get { Vector2 a = AnchorReference; return new Vector3(a.x + anchoredPosition.x, a.y + anchoredPosition.y, mLocalPosition.z); }
            set { Vector2 a = AnchorReference; anchoredPosition = new Vector2(value.x - a.x, value.y - a.y); mLocalPosition.z = value.z; }
        }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(anchoredPosition.x, anchoredPosition.y, mLocalPosition.z); }
            set { anchoredPosition = new Vector2(value.x, value.y); mLocalPosition.z = value.z; }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                Vector2 offset = value - (anchoredPosition - Vector2.Scale(sizeDelta, pivot));
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 offset = value - (anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot));
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, pivot);
            }
        }
    }

    public static class RectTransformUtility
    {
        // Screen points are world points here: the root canvas lies with its lower left corner at (0, 0).
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera argument is ignored and the result is always true here. Unity uses the
            // camera and returns false when the point cannot meet the rectangle's plane.
            Vector3 p = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            localPoint = new Vector2(p.x, p.y);
            return true;
        }
    }
}
