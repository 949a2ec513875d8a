// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy (parent, children by index and path)
// and local/world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentField;
        internal List<Transform> children = new List<Transform>();
        internal Vector3 localPositionField;
        internal Quaternion localRotationField = Quaternion.identity;
        internal Vector3 localScaleField = Vector3.one;
        // World position cache: valid while no transform's local values or parent changed (Moved) since it was taken.
        static long moves = 1;
        long positionMoves;
        Vector3 positionCache;

        internal static void Moved() { moves++; }
        public Vector3 localPosition { get { return localPositionField; } set { localPositionField = value; Moved(); } }
        public Quaternion localRotation { get { return localRotationField; } set { localRotationField = value; Moved(); } }
        public Vector3 localScale { get { return localScaleField; } set { localScaleField = value; Moved(); } }
        public Vector3 localEulerAngles { get { return localRotationField.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get
            {
                if (parentField == null) return localPositionField;
                if (positionMoves != moves) { positionCache = parentField.TransformPoint(localPositionField); positionMoves = moves; }
                return positionCache;
            }
            set { localPosition = parentField == null ? value : parentField.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentField == null ? localRotationField : parentField.rotation * localRotationField; }
            set { localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale
        {
            get { return parentField == null ? localScaleField : Vector3.Scale(parentField.lossyScale, localScaleField); }
        }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 TransformPoint(Vector3 p)
        {
            for (Transform t = this; t != null; t = t.parentField)
                p = t.localPositionField + t.localRotationField * Vector3.Scale(t.localScaleField, p);
            return p;
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentField != null) p = parentField.InverseTransformPoint(p);
            p = Quaternion.Inverse(localRotationField) * (p - localPositionField);
            return new Vector3(Div(p.x, localScaleField.x), Div(p.y, localScaleField.y), Div(p.z, localScaleField.z));
        }
        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
        public Transform parent { get { return parentField; } set { SetParent(value, true); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentField) if (t == p) return true; return false; }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentField) return;
            if (p != null && p.IsChildOf(this)) return;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            parentField?.children.Remove(this);
            parentField = p;
            Moved();
            if (p != null)
            {
                p.children.Add(this);
                if (gameObject.asset != p.gameObject.asset) EngineLoop.SetAsset(gameObject, p.gameObject.asset);
            }
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive != isActive) EngineLoop.ActiveChanged(gameObject, isActive);
        }
        public Transform Find(string path)
        {
            if (path == null) return null;
            if (path == "") return this;
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part == "") continue;
                Transform next = null;
                foreach (Transform c in t.children) if (c.name == part && !c.destroyed) { next = c; break; }
                if (next == null)
                {
                    // Under a placeholder a missing child is created as a new placeholder and
                    // attached, where Unity's Find returns null.
                    if (!t.gameObject.placeholder) return null;
                    next = GameObject.MakePlaceholder(part, t.gameObject.asset).transform;
                    next.SetParent(t, false);
                }
                t = next;
            }
            return t;
        }

        internal void BecomeRect()
        {
            var r = new RectTransform
            {
                gameObjectField = gameObject, parentField = parentField, children = children,
                localPositionField = localPositionField, localRotationField = localRotationField, localScaleField = localScaleField
            };
            if (parentField != null) parentField.children[parentField.children.IndexOf(this)] = r;
            foreach (Transform c in children) c.parentField = r;
            Moved();
            gameObject.components[0] = r;
            destroyed = true;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        /// <summary>
        /// Anchors and pivot are not modelled, so this is just the local x and y, while in Unity it
        /// is the pivot's offset from the anchor reference point.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPositionField.x, localPositionField.y); }
            set { localPosition = new Vector3(value.x, value.y, localPositionField.z); }
        }
    }
}
