// Stand-in for 2D Toolkit (tk2dBaseSprite, tk2dSprite, tk2dSpriteCollectionData, tk2dSpriteAnimation,
// tk2dSpriteAnimationClip, tk2dSpriteAnimator, namespace tk2dRuntime.TileMap): a headless version for the game's
// scripts. Sprites keep their colour, scale and sorting order; animators play clips by name on the
// simulated clock and report a one-shot clip's end through AnimationCompleted.
using System;
using UnityEngine;

/// <summary>A sprite collection (no sprite data headless; sprites are referred to by name).</summary>
public class tk2dSpriteCollectionData : MonoBehaviour
{
}

/// <summary>Base of tk2d sprites: colour, scale and sorting order.</summary>
public abstract class tk2dBaseSprite : MonoBehaviour
{
    public Color color { get; set; } = Color.white;

    public Vector3 scale { get; set; } = Vector3.one;

    public int SortingOrder { get; set; }

    /// <summary>Shows the named sprite of a collection; false when there is no collection.</summary>
    public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
    {
        return newCollection != null;
    }
}

/// <summary>The plain tk2d sprite.</summary>
public class tk2dSprite : tk2dBaseSprite
{
}

/// <summary>An animation clip: a name and a length of FrameCount frames at fps, played once or looped.</summary>
[Serializable]
public class tk2dSpriteAnimationClip
{
    public enum WrapMode
    {
        Loop,
        Once
    }

    public string name;
    public float fps = 30f;

    /// <summary>Host API for scene setups: the number of frames (the length is FrameCount / fps).</summary>
    public int FrameCount = 15;

    public WrapMode wrapMode = WrapMode.Once;

    internal float Length => fps > 0f ? FrameCount / fps : 0f;
}

/// <summary>A library of animation clips, set by scene setups on animators.</summary>
public class tk2dSpriteAnimation : MonoBehaviour
{
    public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

    internal tk2dSpriteAnimationClip GetClipByName(string name) => Array.Find(clips, c => c != null && c.name == name);
}

/// <summary>
/// Plays clips of its Library by name. A name missing from the library plays a 0.5 s one-shot placeholder clip.
/// </summary>
public class tk2dSpriteAnimator : MonoBehaviour
{
    private tk2dSpriteAnimationClip _clip;
    private float _time;
    private tk2dBaseSprite _sprite;

    /// <summary>Host API for scene setups: the clips this animator can play.</summary>
    public tk2dSpriteAnimation Library;

    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

    public bool Playing { get; private set; }

    public tk2dBaseSprite Sprite => _sprite != null ? _sprite : (_sprite = GetComponent<tk2dBaseSprite>());

    public bool IsPlaying(string name) => Playing && _clip != null && _clip.name == name;

    public void Play(string name)
    {
        if (IsPlaying(name))
        {
            return;
        }
        _clip = (Library != null ? Library.GetClipByName(name) : null) ?? new tk2dSpriteAnimationClip { name = name };
        _time = 0f;
        Playing = true;
    }

    public void Stop()
    {
        Playing = false;
    }

    private void Update()
    {
        if (!Playing || _clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop)
        {
            return;
        }
        _time += Time.deltaTime;
        if (_time >= _clip.Length)
        {
            Playing = false;
            AnimationCompleted?.Invoke(this, _clip);
        }
    }
}

namespace tk2dRuntime.TileMap
{
    /// <summary>Placeholder so the namespace exists: the game imports it and uses nothing from it.</summary>
    public static class TileMapNamespace
    {
    }
}
