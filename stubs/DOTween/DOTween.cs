// Stand-in for DOTween (DG.Tweening): position tweens that move their transform from start to end
// over their duration with their ease, after their delay, looping as set; the frame call advances
// them. DOTweenAnimation is the component set up in the editor.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        InOutQuad,
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        /// <summary>
        /// Tweens advance only when this is called with a frame's time, whereas DOTween drives its
        /// own tweens every frame without any call from the game.
        /// </summary>
        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in tweens.ToArray())
                if (tween.playing) tween.Advance(deltaTime);
        }

        internal static void KillAll()
        {
            tweens.Clear();
        }
    }

    public abstract class Tween
    {
        internal bool playing = true;
        internal float delay;
        internal float elapsed;
        internal bool autoKill = true;
        internal int loops = 1;
        internal LoopType loopType;
        /// <summary>
        /// Left unset, the ease here is Linear, the enum's first value, while DOTween gives new
        /// tweens OutQuad by default.
        /// </summary>
        internal Ease ease;
        private bool playedOnce;

        public TweenCallback onPlay;

        public bool IsPlaying() => playing;

        public void Play()
        {
            if (!DOTween.tweens.Contains(this)) return;
            playing = true;
            playedOnce = false;
        }

        public void Pause()
        {
            playing = false;
        }

        public void Restart(bool includeDelay = true, float changeDelayTo = -1)
        {
            if (changeDelayTo >= 0) delay = changeDelayTo;
            elapsed = includeDelay ? 0 : delay;
            Apply(0);
            Play();
        }

        public void Kill()
        {
            DOTween.tweens.Remove(this);
            playing = false;
        }

        internal void Advance(float deltaTime)
        {
            elapsed += deltaTime;
            if (elapsed < delay) return;
            if (!playedOnce)
            {
                playedOnce = true;
                onPlay?.Invoke();
            }
            float duration = Duration;
            float run = duration <= 0 ? 1 : (elapsed - delay) / duration;
            int loop = (int)Math.Floor(run);
            if (loops >= 0 && loop >= loops)
            {
                bool backwards = loopType == LoopType.Yoyo && loops % 2 == 0;
                Apply(backwards ? 0 : 1);
                playing = false;
                if (autoKill) Kill();
                return;
            }
            float t = run - loop;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
            Apply(Eased(t));
        }

        private float Eased(float t)
        {
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2 - t);
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
                default: return t;
            }
        }

        internal abstract float Duration { get; }

        internal abstract void Apply(float t);
    }

    public sealed class Tweener : Tween
    {
        private readonly Transform target;
        private readonly bool local;
        private Vector3 start;
        private Vector3 end;
        private float duration;

        internal Tweener(Transform target, bool local, Vector3 end, float duration)
        {
            this.target = target;
            this.local = local;
            start = local ? target.localPosition : target.position;
            this.end = end;
            this.duration = duration;
            DOTween.tweens.Add(this);
        }

        internal override float Duration => duration;

        public Tweener ChangeStartValue(object newStartValue, float newDuration = -1)
        {
            start = (Vector3)newStartValue;
            if (newDuration > 0) duration = newDuration;
            return this;
        }

        public Tweener ChangeEndValue(object newEndValue, bool snapStartValue)
        {
            end = (Vector3)newEndValue;
            if (snapStartValue) start = local ? target.localPosition : target.position;
            return this;
        }

        internal override void Apply(float t)
        {
            if (!target) return;
            Vector3 value = Vector3.Lerp(start, end, t);
            if (local) target.localPosition = value;
            else target.position = value;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// The snapping argument is ignored here and in DOLocalMove; in DOTween, true rounds the
        /// tweened position to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new Tweener(target, false, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new Tweener(target, true, endValue, duration);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }
    }

    /// <summary>The tween component set up in the editor; here it tracks whether it plays.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public bool IsPlaying { get; private set; }

        /// <summary>
        /// DORestart and DOPause only flip IsPlaying here and move nothing, unlike DOTween's
        /// component, which restarts or pauses the tweens it built.
        /// </summary>
        public void DORestart(bool fromHere = false)
        {
            IsPlaying = true;
        }

        public void DOPause()
        {
            IsPlaying = false;
        }
    }
}
