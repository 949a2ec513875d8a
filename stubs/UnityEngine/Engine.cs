// Stand-in for Unity's player loop: the Engine driver (stand-in only API), Time, the MonoBehaviour life cycle,
// deferred destruction, placeholder blanks and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Engine
    {
        public static float FixedStep = 0.02f;

        public static void Reset()
        {
            EngineLoop.pendingDestroy.Clear();
            foreach (GameObject g in EngineLoop.objects.Where(o => o.transform.parentField == null).ToList())
                Object.DestroyImmediate(g);
            EngineLoop.pendingDestroy.Clear();
            Resources.cache.Clear();
            Time.Reset();
            Input.Reset();
            UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.ResetAll();
        }

        public static void Frame()
        {
            Time.Advance(FixedStep);
            MonoBehaviour[] all = EngineLoop.behaviours.ToArray();
            foreach (MonoBehaviour mb in all) if (!mb.started && EngineLoop.Runnable(mb)) EngineLoop.EnsureStarted(mb);
            // Each frame runs FixedUpdate exactly once, then Update and LateUpdate, all with
            // Time.deltaTime equal to FixedStep; Unity runs FixedUpdate zero or more times per
            // frame on its own fixed timestep.
            for (int phase = EngineLoop.FixedUpdate; phase <= EngineLoop.LateUpdate; phase++)
            {
                if (phase == EngineLoop.LateUpdate) AI.NavMeshAgent.StepAll(Time.deltaTime);
                foreach (MonoBehaviour mb in all)
                    if (EngineLoop.Has(mb, phase) && EngineLoop.Runnable(mb))
                    {
                        EngineLoop.EnsureStarted(mb);
                        if (EngineLoop.Runnable(mb)) EngineLoop.Call(mb, phase);
                    }
            }
            EngineLoop.FlushDestroy();
        }

        public static void Run(float seconds)
        {
            double end = Time.clock + seconds - FixedStep * 0.001;
            while (Time.clock < end) Frame();
        }

        public static GameObject Placeholder(string name) { return GameObject.MakePlaceholder(name, false); }
    }

    public static class Time
    {
        internal static double clock;
        public static float deltaTime { get; private set; }
        public static float time { get { return (float)clock; } }
        /// <summary>
        /// Here this is the simulated clock, advanced by FixedStep each frame; Unity's
        /// realtimeSinceStartup is real elapsed time, so an FPS counter built on it reads 1 /
        /// FixedStep, 50 at the default 0.02.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)clock; } }
        public static int frameCount { get; private set; }
        /// <summary>
        /// deltaTime is always the fixed step here, not the measured frame time as in Unity.
        /// </summary>
        internal static void Advance(float step) { deltaTime = step; clock += step; frameCount++; }
        internal static void Reset() { clock = 0; deltaTime = 0f; frameCount = 0; }
    }

    static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly string[] callbackNames = { "Awake", "OnEnable", "Start", "FixedUpdate", "Update", "LateUpdate", "OnDisable", "OnDestroy" };
        internal const int Awake = 0, OnEnable = 1, Start = 2, FixedUpdate = 3, Update = 4, LateUpdate = 5, OnDisable = 6, OnDestroy = 7;
        static readonly Dictionary<Type, Action<MonoBehaviour>[]> callbacks = new Dictionary<Type, Action<MonoBehaviour>[]>();

        // The type's private or public callback of that name (found once per type), called with exceptions logged.
        static Action<MonoBehaviour> Find(MonoBehaviour mb, int phase)
        {
            if (mb.callbacks == null)
            {
                Type type = mb.GetType();
                if (!callbacks.TryGetValue(type, out mb.callbacks))
                    callbacks[type] = mb.callbacks = callbackNames.Select(n => Compile(type, n)).ToArray();
            }
            return mb.callbacks[phase];
        }

        internal static bool Has(MonoBehaviour mb, int phase) { return !mb.started || Find(mb, phase) != null; }

        internal static void Call(MonoBehaviour mb, int phase)
        {
            Action<MonoBehaviour> call = Find(mb, phase);
            if (call == null) return;
            try { call(mb); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static Action<MonoBehaviour> Compile(Type type, string name)
        {
            MethodInfo m = null;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (m == null) return null;
            var p = System.Linq.Expressions.Expression.Parameter(typeof(MonoBehaviour));
            var body = System.Linq.Expressions.Expression.Call(System.Linq.Expressions.Expression.Convert(p, m.DeclaringType), m);
            return System.Linq.Expressions.Expression.Lambda<Action<MonoBehaviour>>(body, p).Compile();
        }

        internal static bool Runnable(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.awoken && mb.enabledField && mb.gameObject.inScene && mb.gameObject.activeInHierarchy;
        }

        internal static void EnsureStarted(MonoBehaviour mb)
        {
            if (mb.started) return;
            mb.started = true;
            Call(mb, Start);
        }

        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            behaviours.Add(mb);
            if (c.gameObject.inScene && c.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, Awake);
            }
            if (mb.enabledField && !mb.enabledCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.enabledCalled = true;
                Call(mb, OnEnable);
            }
        }

        static void Sleep(MonoBehaviour mb)
        {
            if (!mb.enabledCalled) return;
            mb.enabledCalled = false;
            Call(mb, OnDisable);
        }

        static IEnumerable<MonoBehaviour> Hierarchy(GameObject g, bool activeOnly)
        {
            var result = new List<MonoBehaviour>();
            void Walk(Transform t)
            {
                if (activeOnly && t != g.transform && !t.gameObject.activeSelfField) return;
                result.AddRange(t.gameObject.components.OfType<MonoBehaviour>());
                foreach (Transform c in t.children) Walk(c);
            }
            Walk(g.transform);
            return result;
        }

        internal static void ActiveChanged(GameObject g, bool active)
        {
            if (!g.inScene) return;
            foreach (MonoBehaviour mb in Hierarchy(g, true))
                if (!mb.destroyed) { if (active) Wake(mb); else Sleep(mb); }
        }

        internal static void EnabledChanged(MonoBehaviour mb, bool value)
        {
            if (value) Wake(mb); else Sleep(mb);
        }

        internal static void SetAsset(GameObject g, bool asset)
        {
            void Mark(Transform t) { t.gameObject.asset = asset; foreach (Transform c in t.children) Mark(c); }
            Mark(g.transform);
        }

        internal static void WakeTree(GameObject g)
        {
            if (g.inScene && g.activeInHierarchy) ActiveChanged(g, true);
        }

        internal static void FlushDestroy()
        {
            Object[] due = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (Object o in due) if (Object.Alive(o)) DestroyNow(o);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject g)
            {
                foreach (Transform c in g.transform.children.ToArray()) if (!c.destroyed) DestroyNow(c.gameObject);
                foreach (Component c in g.components.ToArray()) if (!(c is Transform)) DestroyNow(c);
                g.transform.parentField?.children.Remove(g.transform);
                g.transform.parentField = null;
                Transform.Moved();
                g.transform.destroyed = true;
                g.destroyed = true;
                objects.Remove(g);
            }
            else if (obj is Component comp)
            {
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                if (comp is MonoBehaviour mb)
                {
                    if (mb.gameObject.inScene) Sleep(mb);
                    if (mb.awoken) Call(mb, OnDestroy);
                    behaviours.Remove(mb);
                }
                comp.destroyed = true;
                comp.gameObject?.components.Remove(comp);
            }
            else obj.destroyed = true;
        }
    }

    // Blank serialized fields of a component that a placeholder supplies for a missing prefab's part.
    static class Blanks
    {
        static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>
        {
            { typeof(Renderer), typeof(MeshRenderer) }, { typeof(Collider), typeof(BoxCollider) }, { typeof(Texture), typeof(Texture2D) }
        };

        internal static bool NonSerialized(FieldInfo f) { return f.IsDefined(typeof(NonSerializedAttribute), false); }

        internal static bool Serialized(FieldInfo f) { return f.IsPublic || f.IsDefined(typeof(SerializeField), true); }

        // The fields that the type and its bases below the engine's component classes declare.
        internal static IEnumerable<FieldInfo> OwnFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral) yield return f;
        }

        // deep: the component itself was fetched, so its object references get blank children too
        internal static void Fill(Component c, bool deep)
        {
            FillFields(c, c.GetType(), c, deep, 0);
            c.pendingBlank = !deep;
        }

        internal static void Complete(Component c)
        {
            if (c.pendingBlank) Fill(c, true);
        }

        static void FillFields(object target, Type type, Component owner, bool deep, int depth)
        {
            foreach (FieldInfo f in OwnFields(type))
            {
                if (!Serialized(f) || NonSerialized(f) || f.GetValue(target) != null) continue;
                object v = Blank(f.FieldType, f.Name, owner, deep, depth);
                if (v != null) f.SetValue(target, v);
            }
        }

        static object Blank(Type t, string name, Component owner, bool deep, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface) return null;
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (concrete.TryGetValue(t, out Type ct)) t = ct;
                if (t.IsAbstract) return null;
                if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
                {
                    if (!deep) return null;
                    GameObject child = GameObject.MakePlaceholder(name, owner.gameObject.asset);
                    child.transform.SetParent(owner.transform, false);
                    if (t == typeof(GameObject)) return child;
                    if (typeof(Transform).IsAssignableFrom(t)) return t == typeof(RectTransform) ? child.AddComponent<RectTransform>() : child.transform;
                    return child.AddComponentInternal(t, 2);
                }
                var asset = (Object)Activator.CreateInstance(t, true);
                asset.name = name;
                return asset;
            }
            if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && depth < 3 && t.GetConstructor(Type.EmptyTypes) != null)
            {
                object o = Activator.CreateInstance(t);
                FillFields(o, t, owner, deep, depth + 1);
                return o;
            }
            return null;
        }
    }

    // Instantiate: copies a hierarchy, its components and their field values, remapping inner references.
    static class Cloner
    {
        static readonly object Skip = new object();

        static bool StandIn(Type t)
        {
            string ns = t.Namespace ?? "";
            return ns.StartsWith("UnityEngine") || ns == "TMPro";
        }

        internal static Object Clone(Object original)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original is GameObject g ? g : (original as Component)?.gameObject;
            if (src == null)
            {
                object copy = CopyObject(original, map, true);
                ((Object)copy).name = original.name + "(Clone)";
                return (Object)copy;
            }
            GameObject root = CopyTree(src, null, map);
            root.placeholderSelf = src.placeholder;
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, StandIn);
            root.name = src.name + "(Clone)";
            EngineLoop.SetAsset(root, false);
            EngineLoop.WakeTree(root);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name, src.transform is RectTransform)
            {
                activeSelfField = src.activeSelfField, placeholderSelf = src.placeholderSelf, asset = true, layer = src.layer
            };
            map[src] = dst;
            Transform st = src.transform, dt = dst.transform;
            map[st] = dt;
            CopyFields(st, dt, map, t => t != typeof(Transform));
            dt.localPositionField = st.localPositionField; dt.localRotationField = st.localRotationField; dt.localScaleField = st.localScaleField;
            if (parent != null) { dt.parentField = parent; parent.children.Add(dt); }
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObjectField = dst;
                nc.pendingBlank = c.pendingBlank;
                if (c is Behaviour b) ((Behaviour)nc).enabledField = b.enabledField;
                dst.components.Add(nc);
                map[c] = nc;
                if (nc is MonoBehaviour mb) EngineLoop.behaviours.Add(mb);
            }
            foreach (Transform ch in st.children) if (!ch.destroyed) CopyTree(ch.gameObject, dt, map);
            return dst;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, Func<Type, bool> allFields)
        {
            foreach (FieldInfo f in Blanks.OwnFields(src.GetType()))
            {
                bool all = allFields(f.DeclaringType);
                if (!all && !Blanks.Serialized(f)) continue;
                if (Blanks.NonSerialized(f)) continue;
                object v = CopyValue(f.GetValue(src), map, all);
                if (v != Skip) f.SetValue(dst, v);
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, bool standIn)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object r) ? r : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (v is Delegate) return Skip;
            if (v is UnityEventBase) return Activator.CreateInstance(t);
            if (map.TryGetValue(v, out object done)) return done;
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) { object e = CopyValue(a.GetValue(i), map, standIn); na.SetValue(e == Skip ? null : e, i); }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (object e in (IList)v) { object c = CopyValue(e, map, standIn); nl.Add(c == Skip ? null : c); }
                return nl;
            }
            if (v is IDictionary d)
            {
                if (!standIn) return Skip;
                var nd = (IDictionary)Activator.CreateInstance(t);
                map[v] = nd;
                foreach (DictionaryEntry e in d) nd[e.Key] = CopyValue(e.Value, map, true);
                return nd;
            }
            bool system = (t.Namespace ?? "").StartsWith("System");
            if (t.IsDefined(typeof(SerializableAttribute), false) && !system || StandIn(t) && standIn)
                return CopyObject(v, map, standIn);
            if (standIn && v is IEnumerable && t.IsGenericType && t.GetConstructor(new[] { typeof(IEnumerable<>).MakeGenericType(t.GetGenericArguments()) }) != null)
                return map[v] = Activator.CreateInstance(t, v);
            return standIn ? v : Skip;
        }

        static object CopyObject(object v, Dictionary<object, object> map, bool standIn)
        {
            Type t = v.GetType();
            object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            // Shared and cyclic references inside plain serializable objects stay shared in the
            // copy, and null fields stay null; Unity's serializer copies such objects by value, so
            // a shared one becomes separate copies and a null one an empty instance.
            map[v] = n;
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (bt == typeof(Object) && f.Name != "objName" || Blanks.NonSerialized(f)) continue;
                    bool all = standIn || StandIn(bt);
                    if (!all && !Blanks.Serialized(f)) continue;
                    object c = CopyValue(f.GetValue(v), map, all);
                    if (c != Skip) f.SetValue(n, c);
                }
            return n;
        }
    }
}
