// Stand-in for DOTween (DG.Tweening): a small working replacement, not the real library: tweens and sequences that really interpolate over the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>The easing curves the game uses. A tween with no SetEase is Linear.</summary>
    public enum Ease { Linear, InSine, OutSine, InOutSine, InExpo }

    /// <summary>
    /// One tween: over Duration it feeds the eased time (0..1) to a setter that the shortcut made
    /// when the tween started (so the start value is captured then, once). A tween whose target was
    /// destroyed is skipped silently.
    /// </summary>
    public class Tween
    {
        internal readonly UnityEngine.Object Target;
        internal float Duration;
        internal Ease EaseType;
        internal bool Relative, IsFrom, Killed, InSequence, Done;
        internal TweenCallback Completed;
        readonly Func<Tween, Action<float>> _start;
        Action<float> _apply;
        float _elapsed;

        internal Tween(UnityEngine.Object target, float duration, Func<Tween, Action<float>> start)
        {
            Target = target;
            Duration = duration;
            _start = start;
            DOTween.Add(this); // autoplay: the runner ticks it until it is put in a sequence
        }

        bool TargetDestroyed { get { return !ReferenceEquals(Target, null) && Target == null; } }

        /// <summary>Nothing to do: tweens and sequences play on their own from the next frame.</summary>
        public void Play() { }

        /// <summary>Stops it without callbacks; with complete, jumps to the end and completes first.</summary>
        public void Kill(bool complete = false)
        {
            if (Killed) return;
            if (complete) Complete();
            Killed = true;
        }

        /// <summary>Shows the tween at p seconds from its start (p >= 0); once per loop it reaches its end.</summary>
        internal virtual void Goto(float p)
        {
            if (Done) return;
            if (TargetDestroyed) { Done = true; return; }
            if (_apply == null) _apply = _start(this);
            var t = Duration > 0 ? Math.Min(1f, p / Duration) : 1f;
            _apply(t < 1f ? DOTween.Evaluate(EaseType, t) : 1f);
            if (t < 1f) return;
            Done = true;
            if (Completed != null) Completed();
        }

        internal virtual void Restart() { Done = false; }

        internal virtual void Complete() { Goto(Duration); }

        /// <summary>A standalone tween's frame; true when it is over.</summary>
        internal virtual bool Tick(float dt)
        {
            if (TargetDestroyed) return true;
            _elapsed += dt;
            Goto(_elapsed);
            return Done;
        }
    }

    /// <summary>
    /// Parts placed on a timeline. Its duration is the latest end of its parts (or of an interval).
    /// Each loop restarts the parts from their captured start values; OnStepComplete runs at the
    /// end of every loop, OnComplete once when the last loop ends (never with SetLoops(-1)).
    /// </summary>
    public class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> _parts = new List<KeyValuePair<float, Tween>>();
        internal TweenCallback StepCompleted;
        int _loops = 1, _loopsDone;
        float _time;

        internal Sequence() : base(null, 0f, null) { }

        public Sequence Insert(float atPosition, Tween t)
        {
            t.InSequence = true;
            _parts.Add(new KeyValuePair<float, Tween>(atPosition, t));
            Duration = Math.Max(Duration, atPosition + t.Duration);
            return this;
        }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            return Insert(atPosition, new Tween(null, 0f, tw => t => callback()));
        }

        public Sequence Append(Tween t) { return Insert(Duration, t); }

        public Sequence AppendInterval(float interval) { Duration += interval; return this; }

        /// <summary>-1 loops for ever.</summary>
        public Sequence SetLoops(int loops) { _loops = loops; return this; }

        public Sequence OnStepComplete(TweenCallback action) { StepCompleted = action; return this; }

        internal override void Goto(float p)
        {
            for (var i = 0; i < _parts.Count && !Killed; i++)
                if (p >= _parts[i].Key) _parts[i].Value.Goto(p - _parts[i].Key);
        }

        internal override void Restart()
        {
            foreach (var part in _parts) part.Value.Restart();
        }

        internal override void Complete()
        {
            Goto(Duration);
            if (Completed != null) Completed();
        }

        internal override bool Tick(float dt)
        {
            _time += dt;
            while (true)
            {
                Goto(_time);
                if (Killed) return true;
                if (_time < Duration) return false;
                _loopsDone++;
                if (StepCompleted != null) StepCompleted();
                if (Killed) return true;
                if (_loops >= 0 && _loopsDone >= _loops)
                {
                    if (Completed != null) Completed();
                    return true;
                }
                _time -= Duration;
                Restart();
                if (Duration <= 0f) return false;
            }
        }
    }

    /// <summary>The settings the game chains onto tweens and sequences.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.EaseType = ease; return t; }

        /// <summary>The end value becomes the start value plus the given one.</summary>
        public static T SetRelative<T>(this T t) where T : Tween { t.Relative = true; return t; }

        /// <summary>Jumps to the given value when it starts and animates back to the value it had.</summary>
        public static T From<T>(this T t) where T : Tween { t.IsFrom = true; return t; }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.Completed = action; return t; }
    }

    /// <summary>Creates sequences and runs every live tween once a frame.</summary>
    public static class DOTween
    {
        static readonly List<Tween> Live = new List<Tween>();
        static GameObject _runner;

        public static Sequence Sequence() { return new Sequence(); }

        /// <summary>
        /// Registers a new tween. The runner is a hidden object whose Update ticks the tweens; when
        /// it is gone (the scene was reset) a new one is made and the old scene's tweens are dropped.
        /// </summary>
        internal static void Add(Tween t)
        {
            if (_runner == null)
            {
                Live.Clear();
                _runner = new GameObject("[DOTween]");
                _runner.AddComponent<DOTweenRunner>();
            }
            Live.Add(t);
        }

        internal static void Tick(float dt)
        {
            foreach (var t in Live.ToArray())
            {
                bool over;
                try { over = t.Killed || t.InSequence || t.Tick(dt); }
                catch (Exception e) { Debug.LogException(e); over = true; } // a throwing callback ends its tween
                if (over) Live.Remove(t);
            }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return (float)(1 - Math.Cos(t * Math.PI)) / 2f;
                case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * t - 10);
                default: return t;
            }
        }
    }

    /// <summary>The hidden runner's behaviour: ticks the tweens with the frame's delta time.</summary>
    internal class DOTweenRunner : MonoBehaviour
    {
        void Update() { DOTween.Tick(Time.deltaTime); }
    }
}
