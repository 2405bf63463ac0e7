// Stand-in for Unity's rendering and audio components: state that the game's code sets and reads
// back. Nothing is drawn or played; an audio source that does not loop ends after its clip's
// length. A renderer is visible while its object's position lies in the main camera's view, and
// its scripts hear OnBecameVisible / OnBecameInvisible. Plain code, not Unity's.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture2D : Object { }
    public class Sprite : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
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
        public Color color = Color.white;
    }
    public class LineRenderer : Renderer
    {
        public float startWidth = 1, endWidth = 1;
        public Color startColor = Color.white, endColor = Color.white;
        [NonSerialized] readonly Dictionary<int, Vector3> points = new Dictionary<int, Vector3>();
        public void SetPosition(int i, Vector3 p) => points[i] = p;
        public Vector3 GetPosition(int i) => points.TryGetValue(i, out Vector3 p) ? p : Vector3.zero;
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }
    public class TrailRenderer : Renderer
    {
        public float time = 1;
        public float startWidth = 1, endWidth = 1;
        /// <summary>
        /// Does nothing in this stub, unlike Unity, where Clear removes all the points the trail
        /// has laid down.
        /// </summary>
        public void Clear() { }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float aspect = 16f / 9f;
        public int cullingMask = -1;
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
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 c = transform.position; float h = HalfHeight, w = h * aspect;
            return new Vector3(c.x + (v.x - 0.5f) * 2 * w, c.y + (v.y - 0.5f) * 2 * h, c.z + v.z);
        }
    }

    public class ParticleSystem : Component
    {
        public bool playOnAwake = true;
        public bool emissionEnabled = true;
        [NonSerialized] bool playing;
        public bool isPlaying => playing;
        /// <summary>
        /// Only sets the flag in this stub and ignores withChildren; in Unity, Play starts emitting
        /// particles and, with withChildren true, also plays the child particle systems.
        /// </summary>
        public void Play(bool withChildren = true) => playing = true;
        public void Stop(bool withChildren = true) => playing = false;

        public EmissionModule emission => new EmissionModule(this);

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem s) { system = s; }
            public bool enabled
            {
                get => system != null && system.emissionEnabled;
                set { if (system != null) system.emissionEnabled = value; }
            }
        }
    }

    public class AudioClip : Object { public float length = 1f; }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        float volumeValue = 1f;
        public float volume { get => volumeValue; set => volumeValue = Mathf.Clamp01(value); }
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        [NonSerialized] bool playing;
        [NonSerialized] float playedAt;
        /// <summary>
        /// Has no counterpart on Unity's AudioSource: it counts the calls to Play.
        /// </summary>
        [NonSerialized] public int timesPlayed;
        /// <summary>A source that does not loop ends once its clip's length (1 s without a clip) has passed since Play.</summary>
        public bool isPlaying => playing && (loop || Time.unscaledTime - playedAt < (clip != null ? clip.length : 1f));
        /// <summary>
        /// A plain field here that stays where it was set, unlike Unity, where the playback
        /// position in seconds moves forward while the clip plays.
        /// </summary>
        public float time;
        public void Play() { playing = true; playedAt = Time.unscaledTime; timesPlayed++; }
        public void Stop() => playing = false;
        public void Pause() => playing = false;
    }
    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
    }
}
