/*
 * Describes an animated sprite model built from parts. Parts can be picked by material name or by
 * tag. Playback is driven by clip name, with events for named trigger frames and for the end of a
 * clip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ModManagement.Sprite
{
    public interface ISpriteBehavior
    {
        GameObject ParentGameObject { get; }
        List<GameObject> GetGameObjectsWithMaterial(string materialName);
        List<GameObject> GetTaggedGameObjects(string tag);

        event Action<string> OnAnimationComplete;
        event Action<string> OnAnimationTrigger;

        bool IsFlipped { get; set; }
        float Alpha { get; set; }
        bool IsPlaying { get; }
        string Current { get; }
        bool HasAnimation(string clip);
        void PlayAnimation(string clip);

        /// <summary>
        /// Resumes the current clip where it stopped.
        /// </summary>
        void PlayAnimation();
        void StopAnimation();
    }
}
