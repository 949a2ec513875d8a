// Stand-in for UnityEngine.Object, GameObject, Component, Behaviour and MonoBehaviour: names, null semantics
// for destroyed objects, components, active state, Find, Instantiate (deep copy) and Destroy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        string objName;
        internal bool destroyed;

        public virtual string name { get { return objName ?? ""; } set { objName = value; } }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
        public override int GetHashCode() { return id; }

        internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static implicit operator bool(Object o) { return Alive(o); }
        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a) || !Alive(b)) return !Alive(a) && !Alive(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original); }
        public static void Destroy(Object obj) { if (Alive(obj)) EngineLoop.pendingDestroy.Add(obj); }
        public static void DestroyImmediate(Object obj) { if (Alive(obj)) EngineLoop.DestroyNow(obj); }
        /// <summary>
        /// Does nothing, unlike Unity, which moves the object out of its scene so that a later
        /// scene load keeps it.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool placeholderSelf;
        internal bool asset;
        internal bool placeholder
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentField)
                    if (t.gameObject.placeholderSelf) return true;
                return false;
            }
        }

        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            Transform tf = rect ? new RectTransform() : new Transform();
            tf.gameObjectField = this;
            components.Add(tf);
            EngineLoop.objects.Add(this);
        }
        internal static GameObject MakePlaceholder(string name, bool asset)
        {
            return new GameObject(name, true) { placeholderSelf = true, asset = asset };
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        public bool activeSelf { get { return activeSelfField; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentField)
                    if (!t.gameObject.activeSelfField) return false;
                return true;
            }
        }
        internal bool inScene { get { return !asset && !destroyed; } }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool before = activeInHierarchy;
            activeSelfField = value;
            bool after = activeInHierarchy;
            if (before != after) EngineLoop.ActiveChanged(this, after);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponentInternal(typeof(T), 0); }
        // blank: 0 none, 1 a placeholder's fetched component (all blanks), 2 a component that a blank field holds
        internal Component AddComponentInternal(Type type, int blank)
        {
            if (type == typeof(RectTransform))
            {
                if (!(transform is RectTransform)) transform.BecomeRect();
                return transform;
            }
            if (typeof(Transform).IsAssignableFrom(type)) return null;
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectField = this;
            components.Add(c);
            if (blank != 0) Blanks.Fill(c, blank == 1);
            if (blank != 0 && c is UI.Toggle toggle) toggle.JoinRow();
            EngineLoop.Added(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        internal Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) { Blanks.Complete(c); return c; }
            // On a placeholder object a missing component is created and filled with blanks, where
            // Unity would return null.
            if (placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !destroyed)
                return AddComponentInternal(type, 1);
            return null;
        }
        // A placeholder answers for a component that it lacks as GetComponent does: with one blank.
        public T[] GetComponents<T>()
        {
            if (placeholder && !components.Any(c => c is T && !c.destroyed)) GetComponent(typeof(T));
            return components.Where(c => !c.destroyed).OfType<T>().ToArray();
        }
        public bool TryGetComponent<T>(out T component)
        {
            component = components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
            return component != null;
        }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            Collect(transform, list);
            return list.ToArray();
        }
        static void Collect<T>(Transform t, List<T> list)
        {
            if (!t.gameObject.activeInHierarchy) return;
            foreach (Component c in t.gameObject.components) if (c is T x && !c.destroyed) list.Add(x);
            foreach (Transform ch in t.children) Collect(ch, list);
        }

        public static GameObject Find(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string[] parts = path.Trim('/').Split('/');
            var roots = EngineLoop.objects.Where(g => g.inScene && g.transform.parentField == null).ToList();
            foreach (GameObject start in roots.Concat(EngineLoop.objects.Where(g => g.inScene && g.transform.parentField != null).ToList()))
            {
                if (start.name != parts[0] || !start.activeInHierarchy) continue;
                Transform t = start.transform.Find(string.Join("/", parts.Skip(1)));
                if (parts.Length == 1) return start;
                if (t != null) return t.gameObject;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectField;
        internal bool pendingBlank;

        public GameObject gameObject { get { return gameObjectField; } }
        public override string name { get { return gameObjectField != null ? gameObjectField.name : base.name; } set { if (gameObjectField != null) gameObjectField.name = value; else base.name = value; } }
        public Transform transform { get { return gameObjectField?.transform; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public bool TryGetComponent<T>(out T component) { return gameObject.TryGetComponent(out component); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;
        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (this is MonoBehaviour mb && gameObject != null && gameObject.inScene && gameObject.activeInHierarchy)
                    EngineLoop.EnabledChanged(mb, value);
            }
        }
        public bool isActiveAndEnabled { get { return enabledField && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledCalled;
        internal Action<MonoBehaviour>[] callbacks;
    }
}
