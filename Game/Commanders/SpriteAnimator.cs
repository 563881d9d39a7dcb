/*
 * Contract for a component that plays named clips from a SpriteAnimation asset. Callers set
 * Animation, start a clip with Play and can check for a clip with Has. They follow progress
 * through callback properties for frames, triggers, events, clip start and completion. Display
 * settings such as sorting order, flip, alpha, offset and colour are plain properties.
 */
using System;
using SongsOfConquest.Client.View.Sprites;
using UnityEngine;

namespace SongsOfConquest.Client.View.Animation
{
    /// <summary>
    /// The clips of a sprite-animated object; generated mod models carry theirs in the pack's
    /// sprite files instead.
    /// </summary>
    public class SpriteAnimation : ScriptableObject
    {
    }

    public interface ISpriteAnimator
    {
        /// <summary>
        /// The callbacks are settable delegates rather than events, so assigning one replaces any
        /// earlier handler.
        /// </summary>
        Action OnComplete { get; set; }
        Action OnTrigger { get; set; }
        Action<int> OnNewFrame { get; set; }
        Action<string> OnEventTrigger { get; set; }
        Action<string> OnAnimationStarted { get; set; }
        Action<string> OnAnimationCompleted { get; set; }
        bool Visible { get; set; }
        SpriteAnimation Animation { get; set; }
        Transform DefaultSpriteTransform { get; }
        int SortingOrder { get; set; }
        bool FlipX { get; set; }
        float Alpha { get; set; }
        Vector3 Offset { get; set; }
        float FrameRateMultiplier { get; set; }
        Color Color { get; set; }
        bool IsPlaying { get; }
        bool Play(string clip);
        void Stop();
        void Pause();
        void Unpause();
        bool Has(string clip);
        string CurrentClipName { get; }
        string Name { get; }
        ISpriteLayer GetLayer(string layerName);
        int GetNumberOfTriggers(string clipName);
        Sprite CollisionSprite { get; }
        int CurrentFrameIndex { get; }
        int FrameCount { get; }
    }
}
