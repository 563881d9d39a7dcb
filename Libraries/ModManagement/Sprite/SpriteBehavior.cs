/*
 * Holds the parts and named clips a generator built, and tracks playback through the current clip
 * name and a frame index. PlayAnimation(clip) restarts at frame zero and PlayAnimation() resumes.
 * StopAnimation pauses and keeps the frame. HandleUpdate advances one frame and raises the events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ModManagement.Sprite
{
    /// <summary>
    /// Plays a clip one frame per engine frame, listening to the engine loop only while playing;
    /// at the clip's end it stops and raises OnAnimationComplete.
    /// </summary>
    public class SpriteBehavior : ISpriteBehavior
    {
        private readonly List<SpritePart> _parts;
        private readonly Dictionary<string, Clip> _clips;
        /// <summary>
        /// Index of the next frame to play in the current clip. It is kept across StopAnimation, so
        /// PlayAnimation() resumes there.
        /// </summary>
        private int _frame;

        public SpriteBehavior(GameObject parentGameObject, List<SpritePart> parts, Dictionary<string, Clip> clips)
        {
            ParentGameObject = parentGameObject;
            _parts = parts;
            _clips = clips;
        }

        public event Action<string> OnAnimationComplete;
        public event Action<string> OnAnimationTrigger;

        public GameObject ParentGameObject { get; }
        public bool IsFlipped { get; set; }
        public float Alpha { get; set; } = 1;
        public bool IsPlaying { get; private set; }
        public string Current { get; private set; }

        /// <summary>
        /// Parts match only on the exact material name. SpriteGenerator names the team colour
        /// part's material "TeamColorMaterial".
        /// </summary>
        public List<GameObject> GetGameObjectsWithMaterial(string materialName) => _parts.Where(x => x.material.name == materialName).Select(x => x.gameObject).ToList();

        public List<GameObject> GetTaggedGameObjects(string tag) => _parts.Where(x => x.tags.Contains(tag)).Select(x => x.gameObject).ToList();

        public bool HasAnimation(string clip) => _clips.ContainsKey(clip);

        public void PlayAnimation(string clip)
        {
            // If a clip is already playing, the subscription stays and the new clip plays from
            // frame 0 on the next update.
            Current = clip;
            _frame = 0;
            PlayAnimation();
        }

        public void PlayAnimation()
        {
            // The guard keeps the handler from being subscribed twice. With no clip chosen yet,
            // nothing starts.
            if (!IsPlaying && Current != null)
            {
                IsPlaying = true;
                EngineLoop.Update += HandleUpdate;
            }
        }

        public void StopAnimation()
        {
            if (IsPlaying)
            {
                IsPlaying = false;
                EngineLoop.Update -= HandleUpdate;
            }
        }

        private void HandleUpdate()
        {
            // This throws KeyNotFoundException if Current names a clip that is not in the
            // dictionary. HasAnimation is the way to check first.
            var clip = _clips[Current];
            // Triggers fire for the frame about to be counted, before the increment. For example,
            // a trigger at frame 0 fires on the first update after PlayAnimation(clip).
            foreach (var trigger in clip.triggers.Where(x => x.Value == _frame))
            {
                OnAnimationTrigger?.Invoke(trigger.Key);
            }

            _frame++;
            // With frames 3, three updates play frames 0, 1 and 2, and the third one completes the
            // clip. A clip with 0 frames completes on its first update.
            if (_frame >= clip.frames)
            {
                _frame = 0;
                // The animation stops before the event is raised, so a handler can start another
                // clip, which then subscribes again.
                StopAnimation();
                OnAnimationComplete?.Invoke(Current);
            }
        }

        /// <summary>
        /// A clip of the sprite JSON: its number of frames and the frame of each named trigger.
        /// </summary>
        public class Clip
        {
            public int frames;
            public Dictionary<string, int> triggers = new Dictionary<string, int>();
        }
    }
}
