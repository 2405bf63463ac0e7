// Stand-in for the paid asset 2D Toolkit (tk2d*): sprites keep their colour, flip and sprite name;
// the animator plays clips by name from its library, ends clips that do not loop after their
// length (AnimationCompleted) and fires AnimationEventTriggered on a clip's event frame. A clip the
// library lacks (no art here) is a placeholder one-shot clip of a fixed short length. Tile maps
// hold a grid of tile numbers per layer. Plain code, not 2D Toolkit's.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour { }

public class tk2dSpriteDefinition
{
    public string name;
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
    public Color color = Color.white;
    public Vector3 scale = Vector3.one;
    public string spriteName = "";
    public bool FlipX
    {
        get => scale.x < 0;
        set => scale.x = value ? -Math.Abs(scale.x) : Math.Abs(scale.x);
    }
    public bool FlipY
    {
        get => scale.y < 0;
        set => scale.y = value ? -Math.Abs(scale.y) : Math.Abs(scale.y);
    }
    public tk2dSpriteCollectionData Collection;
    public tk2dSpriteDefinition CurrentSprite => new tk2dSpriteDefinition { name = spriteName };
    public void SetSprite(string name) => spriteName = name;
    public void SetSprite(tk2dSpriteCollectionData collection, string name) { Collection = collection; spriteName = name; }
}

public class tk2dSprite : tk2dBaseSprite { }

[Serializable]
public class tk2dSpriteAnimationFrame
{
    public bool triggerEvent;
}

[Serializable]
public class tk2dSpriteAnimationClip
{
    public enum WrapMode { Loop, LoopSection, Once, PingPong, RandomFrame, RandomLoop, Single }
    public string name = "";
    public float fps = 10f;
    public WrapMode wrapMode = WrapMode.Once;
    /// <summary>Frames; the number of them and fps give the clip's length.</summary>
    public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
    public bool loops => wrapMode == WrapMode.Loop || wrapMode == WrapMode.LoopSection || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.RandomLoop;
    public float Length => frames.Length / fps;
}

public class tk2dSpriteAnimation : MonoBehaviour
{
    public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];
    public tk2dSpriteAnimationClip GetClipByName(string name) => clips.FirstOrDefault(c => c.name == name);
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    /// <summary>The length of a placeholder clip (4 frames at 10 fps).</summary>
    public const int PlaceholderFrames = 4;

    public tk2dSpriteAnimation Library;
    /// <summary>Clips of this animator itself, where no library object is given (the stand-in's prefab files).</summary>
    public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];
    public string DefaultClipName = "";
    public bool playAutomatically;

    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;

    [NonSerialized] tk2dSpriteAnimationClip current;
    [NonSerialized] bool playing;
    [NonSerialized] float clipTime;
    [NonSerialized] int lastFrame = -1;
    [NonSerialized] readonly Dictionary<string, tk2dSpriteAnimationClip> placeholders = new Dictionary<string, tk2dSpriteAnimationClip>();

    public bool Paused { get; set; }
    public tk2dSpriteAnimationClip CurrentClip => current;
    public tk2dBaseSprite Sprite => GetComponent<tk2dBaseSprite>();

    public tk2dSpriteAnimationClip GetClipByName(string name)
    {
        tk2dSpriteAnimationClip c = (Library != null ? Library.GetClipByName(name) : null) ?? clips.FirstOrDefault(x => x.name == name);
        if (c != null) return c;
        if (!placeholders.TryGetValue(name, out c))
            placeholders[name] = c = new tk2dSpriteAnimationClip
            {
                name = name,
                frames = Enumerable.Range(0, PlaceholderFrames).Select(i => new tk2dSpriteAnimationFrame()).ToArray()
            };
        return c;
    }

    void Start() { if (playAutomatically && current == null && DefaultClipName != "") Play(DefaultClipName); }

    public void Play() { if (current != null) Play(current); }
    public void Play(string name) => Play(GetClipByName(name));
    public void Play(tk2dSpriteAnimationClip clip)
    {
        if (clip == null) return;
        if (clip == current && playing) return;
        PlayFromFrame(clip, 0);
    }
    public void PlayFromFrame(tk2dSpriteAnimationClip clip, int frame)
    {
        current = clip;
        playing = true;
        Paused = false;
        clipTime = frame / clip.fps;
        lastFrame = frame - 1;
        FireEvents(frame);
    }
    public void Stop() => playing = false;
    public bool IsPlaying(string name) => playing && current != null && current.name == name;
    public bool IsPlaying(tk2dSpriteAnimationClip clip) => playing && current == clip;

    void FireEvents(int upTo)
    {
        for (int f = lastFrame + 1; f <= upTo && f < current.frames.Length; f++)
        {
            lastFrame = f;
            if (current.frames[f] != null && current.frames[f].triggerEvent) AnimationEventTriggered?.Invoke(this, current, f);
        }
    }

    void Update()
    {
        if (!playing || Paused || current == null) return;
        clipTime += Time.deltaTime;
        int n = current.frames.Length;
        int frame = (int)(clipTime * current.fps);
        if (current.loops)
        {
            if (n == 0) return;
            if (frame >= n) { clipTime -= n / current.fps; frame -= n; lastFrame = -1; }
            FireEvents(frame);
            return;
        }
        FireEvents(Math.Min(frame, n - 1));
        if (frame >= n)
        {
            tk2dSpriteAnimationClip done = current;
            playing = false;
            AnimationCompleted?.Invoke(this, done);
        }
    }
}

public class tk2dCamera : MonoBehaviour
{
    /// <summary>Pixels per metre and the native resolution height: the view's half height in world units is their ratio.</summary>
    public float pixelsPerMeter = 1f;
    public int nativeHeight = 720;
    public float ZoomFactor = 1f;
    internal float HalfHeight => nativeHeight / 2f / pixelsPerMeter / ZoomFactor;
}

namespace tk2dRuntime.TileMap
{
    [Serializable]
    public class LayerInfo { public string name = ""; }
}
[Serializable]
public class tk2dTileMapData { public tk2dRuntime.TileMap.LayerInfo[] Layers = new tk2dRuntime.TileMap.LayerInfo[0]; }
[Serializable]
public class tk2dTileMapLayer
{
    /// <summary>Tile numbers, row after row from y = 0; -1 is an empty cell.</summary>
    public int[] tiles = new int[0];
}

public class tk2dTileMap : MonoBehaviour
{
    public int width, height;
    public tk2dTileMapData data = new tk2dTileMapData();
    public tk2dTileMapLayer[] Layers = new tk2dTileMapLayer[0];
    public int GetTile(int x, int y, int layer)
    {
        if (layer < 0 || layer >= Layers.Length || x < 0 || y < 0 || x >= width || y >= height) return -1;
        int[] t = Layers[layer].tiles;
        int i = y * width + x;
        return i < t.Length ? t[i] : -1;
    }
}
