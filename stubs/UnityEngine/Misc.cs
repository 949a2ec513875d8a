// Stand-in for UnityEngine's global services: Debug, Random, Resources, Application, Screen, QualitySettings,
// RenderSettings, DynamicGI, Input, Gizmos, Physics, LayerMask, attributes and enums; SceneManagement; Rendering.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Messages go to standard output, with warnings and errors marked only by a text prefix,
        /// unlike Unity, which writes them to its console and log with a log type.
        /// </summary>
        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception e) { Console.Out.WriteLine("Exception: " + e); }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        /// <summary>
        /// NextDouble stays below 1, so the result never reaches max, while Unity's float Range can
        /// return max itself.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
    }

    public static class Resources
    {
        internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

        public static Object Load(string path) { return Load(path, typeof(GameObject)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        /// <summary>
        /// Nothing is read from disk, unlike Unity, which returns null when no asset exists at the
        /// path: the stub makes a placeholder GameObject named after the last path segment, a blank
        /// component on one, or a bare instance of the type, and caches it per path and type.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            if (cache.TryGetValue((path, type), out Object o) && Object.Alive(o)) return o;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(Object) || type == typeof(GameObject)) o = GameObject.MakePlaceholder(name, true);
            else if (typeof(Component).IsAssignableFrom(type)) o = GameObject.MakePlaceholder(name, true).GetComponent(type);
            else { o = (Object)Activator.CreateInstance(type, true); o.name = name; }
            if (o != null) cache[(path, type)] = o;
            return o;
        }
        /// <summary>
        /// Does nothing, unlike Unity, which frees unreferenced assets and returns an
        /// AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
    }

    public static class Application
    {
        /// <summary>
        /// The data path, language and version start at fixed values and can be set, unlike Unity,
        /// where these are read-only and come from the device and build.
        /// </summary>
        public static string persistentDataPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "persistent");
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string version { get; set; } = "1.0";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// Starts as a fixed 1080 by 1920 portrait screen and takes whatever is set, while Unity's
        /// width and height are read-only.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        /// <summary>
        /// The full-screen flag is ignored and the size changes at once, while Unity applies a new
        /// resolution after the frame.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
    }

    public static class QualitySettings
    {
        public static float lodBias { get; set; } = 1f;
        /// <summary>
        /// Does nothing, unlike Unity, which switches to the quality level at that index.
        /// </summary>
        public static void SetQualityLevel(int index) { }
    }

    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

    public static class RenderSettings
    {
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static float ambientIntensity { get; set; } = 1f;
        public static Color ambientLight { get; set; }
        public static Rendering.AmbientMode ambientMode { get; set; }
        public static Rendering.SphericalHarmonicsL2 ambientProbe { get; set; }
        public static Color ambientSkyColor { get; set; }
        public static Cubemap customReflection { get; set; }
        public static Rendering.DefaultReflectionMode defaultReflectionMode { get; set; }
        public static int defaultReflectionResolution { get; set; } = 128;
        public static float flareFadeSpeed { get; set; } = 3f;
        public static float flareStrength { get; set; } = 1f;
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogEndDistance { get; set; } = 300f;
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static float fogStartDistance { get; set; }
        public static float haloStrength { get; set; } = 0.5f;
        public static int reflectionBounces { get; set; } = 1;
        public static float reflectionIntensity { get; set; } = 1f;
        public static Material skybox { get; set; }
    }

    public static class DynamicGI
    {
        public static void UpdateEnvironment() { }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static Touch[] touches = new Touch[0];
        public static Vector3 acceleration { get; set; }
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static void SetTouches(params Touch[] value) { touches = value ?? new Touch[0]; }
        internal static void Reset() { touches = new Touch[0]; acceleration = Vector3.zero; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        public int value;
        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
        // layers past the built-in ones are given out by name on first use, as a project's tag manager would hold them
        public static int NameToLayer(string name)
        {
            if (string.IsNullOrEmpty(name)) return -1;
            int i = names.IndexOf(name);
            if (i >= 0) return i;
            if (names.Count >= 32) return -1;
            names.Add(name);
            return names.Count - 1;
        }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }

    public static class Physics
    {
        // No physics engine: a collider counts when its object's position lies within the capsule.
        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask)
        {
            Vector3 seg = point1 - point0;
            float len2 = seg.sqrMagnitude;
            var hits = new List<Collider>();
            foreach (GameObject g in EngineLoop.objects.ToList())
            {
                if ((layerMask & (1 << g.layer)) == 0 || !g.inScene || !g.activeInHierarchy) continue;
                Vector3 p = g.transform.position;
                float t = len2 > 0f ? Mathf.Clamp01(Vector3.Dot(p - point0, seg) / len2) : 0f;
                if ((point0 + seg * t - p).magnitude > radius) continue;
                hits.AddRange(g.components.OfType<Collider>().Where(c => c.enabled && !c.destroyed));
            }
            return hits.ToArray();
        }
    }

    public static class RectTransformUtility
    {
        // The plane of the rectangle, hit by the ray through the screen point (or, without a camera, the point itself).
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            if (cam == null) return true;
            Vector3 normal = rect.rotation * Vector3.forward;
            Vector3 origin = cam.transform.position, dir = cam.ScreenDirection(screenPoint);
            float den = Vector3.Dot(dir, normal);
            if (Mathf.Abs(den) < 1e-6f) return false;
            float t = Vector3.Dot(rect.position - origin, normal) / den;
            if (t < 0f) return false;
            worldPoint = origin + dir * t;
            return true;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is dropped, so AddComponent adds no required components as Unity does.
        /// </summary>
        public RequireComponent(Type type) { }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    /// <summary>
    /// The load mode is ignored, so a Single load leaves current objects in place instead of
    /// unloading open scenes as Unity does.
    /// </summary>
    public static class SceneManager
    {
        // Scenes are not written: a load gives a blank placeholder root named after the scene.
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.Placeholder(sceneName); }
    }
}

namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
    public enum DefaultReflectionMode { Skybox, Custom }

    [Serializable]
    public struct SphericalHarmonicsL2 : IEquatable<SphericalHarmonicsL2>
    {
        float[] c;
        public float this[int rgb, int coefficient]
        {
            get { return c == null ? 0f : c[rgb * 9 + coefficient]; }
            set { if (c == null) c = new float[27]; else c = (float[])c.Clone(); c[rgb * 9 + coefficient] = value; }
        }
        public bool Equals(SphericalHarmonicsL2 o)
        {
            for (int i = 0; i < 27; i++) if ((c == null ? 0f : c[i]) != (o.c == null ? 0f : o.c[i])) return false;
            return true;
        }
        public override bool Equals(object o) { return o is SphericalHarmonicsL2 s && Equals(s); }
        public override int GetHashCode() { return c == null ? 0 : (int)c.Sum(); }
        public static bool operator ==(SphericalHarmonicsL2 a, SphericalHarmonicsL2 b) { return a.Equals(b); }
        public static bool operator !=(SphericalHarmonicsL2 a, SphericalHarmonicsL2 b) { return !a.Equals(b); }
    }
}
