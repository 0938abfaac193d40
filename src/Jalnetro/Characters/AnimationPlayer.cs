using System;
using System.Collections;
using UnityEngine;

namespace Jalnetro.Characters
{
    /// <summary>
    /// Sits on the body's object with the body Animation, so that a QAnimation beside it receives the clip events;
    /// the eye clips play on the Animation of the child Eyes.
    /// </summary>
    public class AnimationPlayer : MonoBehaviour
    {
        /// <summary>
        /// The default clips, set in the body prefab.
        /// </summary>
        public AnimationClip defaultBreathClip;
        public AnimationClip defaultNoMessageClip;
        public AnimationClip defaultNoGreetingClip;
        public AnimationClip defaultRecMsgClip;

        /// <summary>
        /// The greet clips played last, for CharacterManager.RePlayCharacterAnim.
        /// </summary>
        public AnimationClip bodyClip { get; private set; }
        public AnimationClip[] eyeClips { get; private set; }

        private Animation _bodyAnimation;
        private Animation _eyeAnimation;
        // Changes with every play and stop, so that a wait on a clip that was replaced gives up.
        private int _playId;

        private void Awake()
        {
            _bodyAnimation = GetComponent<Animation>();
            _eyeAnimation = transform.FindComponent<Animation>("Eyes");
        }

        public void PlayBodyAnimation(AnimationClip clip)
        {
            bodyClip = clip;
            PlayClip(clip);
        }

        /// <summary>
        /// Plays the eye clips one after the other.
        /// </summary>
        public void PlayEyeAnimation(AnimationClip[] clips)
        {
            eyeClips = clips;
            StartCoroutine(PlayEyeClips(clips, _playId));
        }

        public void Stop()
        {
            _playId++;
            _bodyAnimation.Stop();
            _eyeAnimation.Stop();
        }

        /// <summary>
        /// The breathing loop.
        /// </summary>
        public void PlayDefaultBreathAnim(Action<string> handlePlayFinish = null)
        {
            PlayDefault(defaultBreathClip, handlePlayFinish);
        }

        public void PlayDefalutNoMessageAnim(Action<string> handlePlayFinish)
        {
            PlayDefault(defaultNoMessageClip, handlePlayFinish);
        }

        public void PlayDefaultNoGreetingAnim(Action<string> handlePlayFinish)
        {
            PlayDefault(defaultNoGreetingClip, handlePlayFinish);
        }

        public void PlayDefalutRecMsgAnim(Action<string> handlePlayFinish)
        {
            PlayDefault(defaultRecMsgClip, handlePlayFinish);
        }

        /// <summary>
        /// Waits a frame, then plays the default that clipName names.
        /// </summary>
        public IEnumerator PlayDefalutWithClipName(string clipName)
        {
            yield return null;

            if (clipName == "PlayDefaultBreathAnim")
            {
                PlayDefaultBreathAnim();
            }
            else
            {
                Debug.LogErrorFormat("AnimationPlayer::PlayDefalutWithClipName no default => {0}", clipName);
            }
        }

        /// <summary>
        /// handlePlayFinish gets the clip's name when the clip ends, not when something else replaces or stops it.
        /// </summary>
        private void PlayDefault(AnimationClip clip, Action<string> handlePlayFinish)
        {
            Stop();
            PlayClip(clip);

            if (handlePlayFinish != null)
            {
                StartCoroutine(WaitPlayFinish(clip, _playId, handlePlayFinish));
            }
        }

        private void PlayClip(AnimationClip clip)
        {
            Debug.LogFormat("AnimationPlayer::PlayClip {0}", clip.name);

            _playId++;
            _bodyAnimation.AddClip(clip, clip.name);
            _bodyAnimation.Play(clip.name);
        }

        private IEnumerator WaitPlayFinish(AnimationClip clip, int playId, Action<string> handlePlayFinish)
        {
            while (playId == _playId && _bodyAnimation.isPlaying)
            {
                yield return null;
            }

            if (playId == _playId)
            {
                handlePlayFinish(clip.name);
            }
        }

        private IEnumerator PlayEyeClips(AnimationClip[] clips, int playId)
        {
            foreach (AnimationClip clip in clips)
            {
                if (playId != _playId)
                {
                    yield break;
                }

                _eyeAnimation.AddClip(clip, clip.name);
                _eyeAnimation.Play(clip.name);

                while (playId == _playId && _eyeAnimation.isPlaying)
                {
                    yield return null;
                }
            }
        }
    }
}
