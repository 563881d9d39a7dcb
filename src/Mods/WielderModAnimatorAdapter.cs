/*
 * Lets a mod's sprite behaviour stand in for the game's ISpriteAnimator, so mod wielders can be
 * driven like other animated sprites. SetSpriteBehavior has to come first, because most members
 * dereference the stored behaviour without a null check. That call subscribes to the behaviour's
 * completion and trigger events and relays each one to both a parameterless callback and a named
 * callback. Offset, SortingOrder, Color and FrameRateMultiplier are only stored here and are not
 * forwarded to the behaviour.
 */
using System;
using ModManagement.Sprite;
using SongsOfConquest.Client.View.Animation;
using SongsOfConquest.Client.View.Sprites;
using UnityEngine;

namespace SongsOfConquest.Mods
{
    public partial class WielderModAnimatorAdapter : MonoBehaviour, ISpriteAnimator
    {
        private ISpriteBehavior _spriteBehavior;
        public Action OnComplete { get; set; }
        public Action OnTrigger { get; set; }
        public Action<int> OnNewFrame { get; set; }
        public Action<string> OnEventTrigger { get; set; }
        public Action<string> OnAnimationStarted { get; set; }
        public Action<string> OnAnimationCompleted { get; set; }

        /// <summary>
        /// Each call adds these handlers to the given behaviour, and any behaviour set earlier
        /// keeps its own subscriptions.
        /// </summary>
        public void SetSpriteBehavior(ISpriteBehavior spriteBehavior)
        {
            _spriteBehavior = spriteBehavior;
            _spriteBehavior.OnAnimationComplete += HandleAnimationComplete;
            _spriteBehavior.OnAnimationTrigger += HandleTrigger;
        }

        private void HandleAnimationComplete(string clipName)
        {
            OnComplete?.Invoke();
            OnAnimationCompleted?.Invoke(clipName);
        }

        private void HandleTrigger(string triggerName)
        {
            OnTrigger?.Invoke();
            OnEventTrigger?.Invoke(triggerName);
        }

    
        /// <summary>
        /// Visibility is read from and written to the behaviour's parent GameObject, so hiding
        /// deactivates everything under that object.
        /// </summary>
        public bool Visible
        {
            get => _spriteBehavior.ParentGameObject.activeSelf;
            set => _spriteBehavior.ParentGameObject.SetActive(value);
        }
    
        public SpriteAnimation Animation { get; set; }

        /// <summary>
        /// Unlike the other members, this one uses a null-conditional, so it returns null instead
        /// of throwing before a behaviour is set.
        /// </summary>
        public Transform DefaultSpriteTransform => _spriteBehavior?.ParentGameObject.transform;
        public int SortingOrder { get; set; }

        public bool FlipX
        {
            get => _spriteBehavior.IsFlipped;
            set => _spriteBehavior.IsFlipped = value;
        }

        public float Alpha
        {
            get => _spriteBehavior.Alpha;
            set => _spriteBehavior.Alpha = value;
        }

        public Vector3 Offset { get; set; } = Vector3.zero;
        public float FrameRateMultiplier { get; set; } = 1;
        public Color Color { get; set; } = Color.white;
        public bool IsPlaying => _spriteBehavior.IsPlaying;

        /// <summary>
        /// A missing clip logs to the console and returns false without raising OnAnimationStarted.
        /// The started callback fires only after PlayAnimation has been asked for the named clip.
        /// </summary>
        public bool Play(string clip)
        {
            if (_spriteBehavior.HasAnimation(clip) == false)
            {
                Debug.Log($"Did not contain animation called {clip}");
                return false;
            }
            _spriteBehavior.PlayAnimation(clip);
            OnAnimationStarted?.Invoke(clip);
            return true;
        }
    
        public void Stop()
        {
            _spriteBehavior.StopAnimation();
        }

        public void Pause()
        {
            _spriteBehavior.StopAnimation();
        }

        public void Unpause()
        {
        
            // Resumes through the parameterless PlayAnimation, unlike Play, which names a clip.
            _spriteBehavior.PlayAnimation();
        }

        public bool Has(string clip)
        {
            return _spriteBehavior.HasAnimation(clip);
        }

        public string CurrentClipName => _spriteBehavior.Current;

        /// <summary>
        /// On a MonoBehaviour, name is the name of the GameObject this component sits on.
        /// </summary>
        public string Name => name;

        public ISpriteLayer GetLayer(string layerName)
        {
            return null;
        }

        public int GetNumberOfTriggers(string clipName)
        {
            return 0;
        }

        public Sprite CollisionSprite { get; }

        public int CurrentFrameIndex => 0;
        public int FrameCount => 0;
    }
}
