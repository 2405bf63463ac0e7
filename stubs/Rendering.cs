// Stand-in for Unity's rendering and audio components: state that the game's code sets and reads
// back. Nothing is drawn or played. A renderer is visible while its object's position lies in the
// main camera's view, and its scripts hear OnBecameVisible / OnBecameInvisible. Plain code, not Unity's.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object { public int width = 32, height = 32; }
    public class Texture2D : Texture { }
    public class Sprite : Object { }
    public class Material : Object
    {
        public Color color = Color.white;
        public void SetColor(string name, Color c) => color = c;
        public Color GetColor(string name) => color;
    }
    public class Shader : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
        public Material sharedMaterial { get => material; set => material = value; }
        public int sortingOrder;
        public string sortingLayerName = "Default";
        [NonSerialized] bool visible;
        public bool isVisible => visible;

        static readonly HashSet<Renderer> seen = new HashSet<Renderer>();
        internal static void Reset() => seen.Clear();

        /// <summary>After each frame: which renderers the main camera sees; the change reaches the object's scripts.</summary>
        internal static void UpdateVisibility()
        {
            Camera cam = Camera.main;
            foreach (Renderer r in World.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Renderer>().ToList())
            {
                bool now = r.enabled && cam != null && cam.Sees(r.transform.position);
                if (now == r.visible) continue;
                r.visible = now;
                foreach (MonoBehaviour mb in r.gameObject.components.OfType<MonoBehaviour>().ToList())
                    if (mb && r.gameObject.activeInHierarchy) World.Call(mb, now ? "OnBecameVisible" : "OnBecameInvisible");
            }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }
    public class LineRenderer : Renderer
    {
        public int positionCount = 2;
        public float startWidth = 1, endWidth = 1;
        public Color startColor = Color.white, endColor = Color.white;
        public bool useWorldSpace = true;
        [NonSerialized] readonly Dictionary<int, Vector3> points = new Dictionary<int, Vector3>();
        public void SetPosition(int i, Vector3 p) => points[i] = p;
        public Vector3 GetPosition(int i) => points.TryGetValue(i, out Vector3 p) ? p : Vector3.zero;
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        public void SetVertexCount(int n) => positionCount = n;
    }
    public class TrailRenderer : Renderer
    {
        public float time = 1;
        public float startWidth = 1, endWidth = 1;
        public void Clear() { }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public float aspect = 16f / 9f;
        public int cullingMask = -1;
        public float depth;
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;

        /// <summary>The enabled camera tagged MainCamera, as in Unity.</summary>
        public static Camera main =>
            World.Objects.Where(g => g.activeInHierarchy && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);

        internal float HalfHeight => GetComponent<tk2dCamera>() is tk2dCamera t && t ? t.HalfHeight : orthographicSize;

        internal bool Sees(Vector3 p)
        {
            Vector3 c = transform.position;
            float h = HalfHeight, w = h * aspect;
            return Math.Abs(p.x - c.x) <= w && Math.Abs(p.y - c.y) <= h;
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 c = transform.position; float h = HalfHeight, w = h * aspect;
            return new Vector3((p.x - c.x) / (2 * w) + 0.5f, (p.y - c.y) / (2 * h) + 0.5f, p.z - c.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 c = transform.position; float h = HalfHeight, w = h * aspect;
            return new Vector3(c.x + (v.x - 0.5f) * 2 * w, c.y + (v.y - 0.5f) * 2 * h, c.z + v.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) => Vector3.Scale(WorldToViewportPoint(p), new Vector3(Screen.width, Screen.height, 1));
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
    }

    public class ParticleSystem : Component
    {
        public bool playOnAwake = true;
        public bool loop = true;
        public float duration = 1f;
        public float startLifetime = 1f;
        public float startSpeed = 1f;
        public float startSize = 1f;
        public Color startColor = Color.white;
        public float emissionRate = 10f;
        public bool enableEmission { get => emissionEnabled; set => emissionEnabled = value; }
        public bool emissionEnabled = true;
        [NonSerialized] bool playing;
        public bool isPlaying => playing;
        public bool isStopped => !playing;
        public int particleCount => playing ? 1 : 0;
        public void Play(bool withChildren = true) => playing = true;
        public void Stop(bool withChildren = true) => playing = false;
        public void Pause(bool withChildren = true) => playing = false;
        public void Clear(bool withChildren = true) { }
        public void Emit(int count) { }
        public void Simulate(float t) { }

        public EmissionModule emission => new EmissionModule(this);
        public MainModule main => new MainModule(this);

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem s) { system = s; }
            public bool enabled
            {
                get => system != null && system.emissionEnabled;
                set { if (system != null) system.emissionEnabled = value; }
            }
            public MinMaxCurve rateOverTime
            {
                get => system?.emissionRate ?? 0;
                set { if (system != null) system.emissionRate = value.constant; }
            }
        }
        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem s) { system = s; }
            public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value.color; }
            public bool loop { get => system.loop; set => system.loop = value; }
        }
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float c) { constant = c; }
            public static implicit operator MinMaxCurve(float c) => new MinMaxCurve(c);
        }
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color c) { color = c; }
            public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient(c);
        }
    }

    public class AudioClip : Object { public float length = 1f; }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        [NonSerialized] bool playing;
        [NonSerialized] public int timesPlayed;
        public bool isPlaying => playing;
        public float time;
        public void Play() { playing = true; timesPlayed++; }
        public void PlayOneShot(AudioClip c, float v = 1f) => timesPlayed++;
        public void Stop() => playing = false;
        public void Pause() => playing = false;
    }
    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
        public float lowpassResonanceQ = 1f;
    }
}
