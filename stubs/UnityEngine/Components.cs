// Stand-in for UnityEngine's built-in components and assets: Camera, Animator, Renderer, MeshRenderer, Material,
// Shader, Texture, Texture2D, Cubemap, Sprite, Light, AudioSource, AudioClip, Collider, BoxCollider, Rigidbody.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        // Perspective projection from the transform and the vertical field of view; z is the distance along forward.
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
            if (Mathf.Abs(v.z) < 1e-6f) v.z = 1e-6f;
            return new Vector3(0.5f + v.x / (v.z * tan * aspect) * 0.5f, 0.5f + v.y / (v.z * tan) * 0.5f, v.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 vp = WorldToViewportPoint(p);
            return new Vector3(vp.x * Screen.width, vp.y * Screen.height, vp.z);
        }
        internal Vector3 ScreenDirection(Vector2 sp)
        {
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
            var v = new Vector3((sp.x / Screen.width * 2f - 1f) * tan * aspect, (sp.y / Screen.height * 2f - 1f) * tan, 1f);
            return (transform.rotation * v).normalized;
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        T Get<T>(string name) { return parameters.TryGetValue(name, out object v) && v is T t ? t : default(T); }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return Get<bool>(name); }
        public void SetTrigger(string name) { parameters[name] = true; }
        public bool HasParameter(string name) { return parameters.ContainsKey(name); }
    }

    public abstract class Renderer : Component
    {
        Material[] mats = new Material[0];
        [NonSerialized] bool instanced;
        public bool enabled = true;
        public int lightmapIndex = -1;
        public Vector4 lightmapScaleOffset = new Vector4(1, 1, 0, 0);

        void Instance()
        {
            if (instanced) return;
            instanced = true;
            if (mats.Length == 0) mats = new[] { new Material(Shader.Find("Standard")) { name = name } };
            else mats = mats.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
        }
        public Material material
        {
            get { Instance(); return mats[0]; }
            set { mats = new[] { value }; instanced = true; }
        }
        public Material[] materials { get { Instance(); return (Material[])mats.Clone(); } }
    }

    public class MeshRenderer : Renderer { }

    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader of that name; Unity returns null when no such shader exists.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;

        Material() { shader = Shader.Find("Standard"); }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var p in source.props) props[p.Key] = p.Value;
        }
        T Get<T>(string name) { return props.TryGetValue(name, out object v) && v is T t ? t : default(T); }
        public void SetColor(string name, Color value) { props[name] = value; }
        public Color GetColor(string name) { return Get<Color>(name); }
        public void SetTexture(string name, Texture value) { props[name] = value; }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public abstract class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        Texture2D() : this(1, 1) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = Math.Max(1, width);
            this.height = Math.Max(1, height);
            pixels = Enumerable.Repeat(Color.white, this.width * this.height).ToArray();
        }
        public Color GetPixel(int x, int y)
        {
            // Out-of-range coordinates are clamped to the edge here whatever the wrap mode; Unity
            // clamps or repeats them by the texture's wrap mode.
            return pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        }
        public void SetPixels(Color[] colors)
        {
            if (colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, pixels, pixels.Length);
        }
        /// <summary>
        /// Does nothing here; Unity uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class Cubemap : Texture { }

    public class Sprite : Object
    {
    }

    public class Light : Behaviour { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        public float volume = 1f;
        public bool playOnAwake = true;
        /// <summary>
        /// Play, Stop and Pause do nothing in this stub; Unity's AudioSource starts, stops or
        /// pauses playback of clip.
        /// </summary>
        public void Play() { }
        public void Stop() { }
        public void Pause() { }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider { }

    public class Rigidbody : Component { }
}
